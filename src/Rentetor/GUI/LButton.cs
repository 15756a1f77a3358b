using System;
using UnityEngine;
using UnityEngine.Events;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// A button: its onClick event is raised by the user's click.
    /// </summary>
    public class LButton : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        public void Listen(Action callback, bool toggle)
        {
            if (toggle)
                onClick.AddListener(callback.Invoke);
            else
                onClick.RemoveListener(callback.Invoke);
        }
    }
}
