/*
 * Serializable holder for the player's linked social accounts; a null facebook value counts as no
 * Facebook link.
 */
using System;

namespace BeldaFen.Social
{
    [Serializable]
    public class SocialNetwork
    {
        public string facebook;
    }
}
