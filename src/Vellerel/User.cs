using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Vellerel
{
    // The player's account, kept in PlayerPrefs: after PlayerPrefs.DeleteAll() a new User is logged out.
    public class User
    {
        public Dictionary<int, double> score;
        public Dictionary<int, double> ServerScore;

        public User()
        {
            ServerScore = Utils.GetDeserialized<Dictionary<int, double>>("TC_SERVER_SCORE") ?? new Dictionary<int, double>();
            score = new Dictionary<int, double>(ServerScore);
        }

        public bool IsLoggedIn()
        {
            return !string.IsNullOrEmpty(SessionID);
        }

        public string SessionID
        {
            get { return PlayerPrefs.GetString("TC_SESSION_ID"); }
            set { PlayerPrefs.SetString("TC_SESSION_ID", value); }
        }

        public int ID
        {
            get { return PlayerPrefs.GetInt("TC_ID"); }
            set { PlayerPrefs.SetInt("TC_ID", value); }
        }

        public string Username
        {
            get { return PlayerPrefs.GetString("TC_USERNAME"); }
            set { PlayerPrefs.SetString("TC_USERNAME", value); }
        }

        public string Email
        {
            get { return PlayerPrefs.GetString("TC_EMAIL"); }
            set { PlayerPrefs.SetString("TC_EMAIL", value); }
        }

        public string Country
        {
            get { return PlayerPrefs.GetString("TC_COUNTRY"); }
            set { PlayerPrefs.SetString("TC_COUNTRY", value); }
        }

        public string ReferralCode
        {
            get { return PlayerPrefs.GetString("TC_REFERRAL_CODE"); }
            set { PlayerPrefs.SetString("TC_REFERRAL_CODE", value); }
        }

        public int rewardPendingReferrals
        {
            get { return PlayerPrefs.GetInt("TC_REFERRALS"); }
            set { PlayerPrefs.SetInt("TC_REFERRALS", value); }
        }

        public int RewardPendingReferrals
        {
            get { return rewardPendingReferrals; }
        }

        public Dictionary<string, string> Extras
        {
            get { return Utils.GetDeserialized<Dictionary<string, string>>("TC_EXTRAS"); }
            set { PlayerPrefs.SetString("TC_EXTRAS", JsonConvert.SerializeObject(value)); }
        }

        // Keeps the extra and sends it to the server with the rest of the user.
        public void SetExtras(string key, string value)
        {
            Dictionary<string, string> extras = Extras ?? new Dictionary<string, string>();
            extras[key] = value;
            Extras = extras;
            ApiHandler.Instance.StartCoroutine(ApiHandler.UpdateUser());
        }
    }
}
