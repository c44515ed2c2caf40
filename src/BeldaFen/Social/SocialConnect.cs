/*
 * Base component for social-network connect buttons, holding the menu controller and button that
 * subclasses use; Connect and Refresh are the virtual hooks they override.
 */
using UnityEngine.UI;
using UnityEngine;

namespace BeldaFen.Social
{
    public class SocialConnect : MonoBehaviour
    {
        public MenuUIController menuUIController;
        public Button connectButton;

        protected virtual void Start()
        {

        }

        void Update()
        {

        }

        public virtual void Connect()
        {

        }

        /// <summary>
        /// Reloads player data through GameSparksManager; subclasses call it after a successful
        /// connect.
        /// </summary>
        protected virtual void Refresh()
        {
            GameSparksManager.Instance.getPlayerData();
        }
    }
}
