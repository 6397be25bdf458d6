// Stand-in for the Unity engine: the UI components the scripts use, shown as console lines.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        string shown = "";

        public string text
        {
            get { return shown; }
            set { bool changed = shown != value; shown = value; if (changed && gameObject.activeInHierarchy) Show(); }
        }

        internal void Show() { Engine.Print(gameObject.name + ": " + shown); }
    }

    public class Button : Component
    {
        /// <summary>
        /// This is a plain delegate here, while Unity's Button.onClick is a UnityEvent with
        /// AddListener.
        /// </summary>
        public Action onClick;
        bool clickable = true;

        public bool interactable
        {
            get { return clickable; }
            set { if (clickable != value) Engine.Print(gameObject.name + (value ? " interactable" : " not interactable")); clickable = value; }
        }
    }

    public class Image : Component { }
}
