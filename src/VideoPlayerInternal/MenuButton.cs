/*
 * Button with a serialized end-menu option that Menu reads to decide its visibility, order and
 * click action.
 */
using UnityEngine;

namespace VideoPlayerInternal
{
    [RequireComponent(typeof(BoxCollider))]
    public class MenuButton : Button
    {
        [SerializeField] private MediaExperience.EndOptions.MenuOptions type = MediaExperience.EndOptions.MenuOptions.Exit;

        public MediaExperience.EndOptions.MenuOptions Type { get { return type; } }
    }
}
