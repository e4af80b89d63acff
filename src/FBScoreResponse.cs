using System;
using System.Collections.Generic;

/// <summary>
/// The answer to the Graph API's /app/scores: one row a user who has a score.
/// </summary>
public class FBScoreResponse
{
    public class FBScoreUser
    {
        public string id;
    }

    public class FBScore
    {
        public int score;
        public FBScoreUser user;
    }

    public List<FBScore> Users = new List<FBScore>();

    /// <summary>
    /// Reads the rows of "data". A row without a score or a user id is left out.
    /// </summary>
    public static FBScoreResponse Deserialize(Dictionary<string, object> dict)
    {
        FBScoreResponse response = new FBScoreResponse();
        List<object> rows = FBSocialFriend.Get(dict, "data") as List<object>;
        if (rows == null)
            return response;

        foreach (object row in rows)
        {
            Dictionary<string, object> rowDict = row as Dictionary<string, object>;
            object score = FBSocialFriend.Get(rowDict, "score");
            string id = FBSocialFriend.Get(FBSocialFriend.Get(rowDict, "user") as Dictionary<string, object>, "id") as string;
            if (score == null || id == null)
                continue;

            response.Users.Add(new FBScore { score = Convert.ToInt32(score), user = new FBScoreUser { id = id } });
        }
        return response;
    }
}
