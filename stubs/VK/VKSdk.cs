// Stand-in for the VK SDK: only the sign-in that VkontakteManager makes, answered from the account that
// StandIn.Account loads.
using System;
using StandIn;

namespace VK
{
    public static class VKSdk
    {
        /// <summary>Opens the sign-in dialog. The callback gets the signed-in user's id, or null when the
        /// dialog is cancelled.</summary>
        public static void Login(Action<string> callback)
        {
            callback(Account.Current.AcceptDialogs ? Account.Current.User.Id : null);
        }
    }
}
