// Stand-in for the social sign-in service: the user always consents for Line.
using UnityEngine;

namespace Platform
{
    public static class SocialSignin
    {
        /// <summary>True when the user is signed in with that SNS.</summary>
        public static bool Signin(string sns)
        {
            Debug.Log("social sign-in: " + sns);
            return sns == "Line";
        }
    }
}
