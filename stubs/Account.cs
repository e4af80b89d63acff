// The stand-ins' own: the one account that the Facebook and VK stand-ins answer from. Pictures are
// paths relative to the account file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace StandIn
{
    public class Person
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Picture { get; set; }
        public bool Plays { get; set; }
        public int? Score { get; set; }
    }

    public class Account
    {
        public Person User { get; set; }
        public bool KeptSession { get; set; }
        public bool AcceptDialogs { get; set; }
        public List<Person> Friends { get; set; } = new List<Person>();

        public static Account Current { get; private set; }

        /// <summary>Loads the account and starts the Facebook stand-in afresh on it.</summary>
        public static void Load(string path)
        {
            Account account = JsonSerializer.Deserialize<Account>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (Person person in account.Friends.Append(account.User))
                if (person.Picture != null)
                    person.Picture = Path.Combine(folder, person.Picture);
            Current = account;
            Facebook.Unity.FB.Reset();
        }
    }
}
