using UnityEngine;

namespace Rentetor.Tools.IMGUI
{
    /// <summary>
    /// Base of the in-game admin panels; their debug mode is shared by the whole game.
    /// </summary>
    public abstract class BaseAdminInterface : MonoBehaviour
    {
        /// <summary>
        /// Whether the admin debug mode is on.
        /// </summary>
        public static bool ActiveDebug { get; set; }
    }
}
