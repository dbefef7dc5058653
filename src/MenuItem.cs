using System;

namespace BatLBlocks
{
    /// <summary>
    /// One line of a Menu. Its events are raised with the item itself as sender.
    /// </summary>
    public class MenuItem
    {
        public string Name;
        public bool IsDisabled;

        public event EventHandler Activate;
        public event EventHandler OptionLeft;
        public event EventHandler OptionRight;

        public MenuItem(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Each Perform method returns false when no handler is attached, so the menu can try the
        /// other action instead.
        /// </summary>
        public bool PerformActivate()
        {
            return Perform(Activate);
        }

        public bool PerformOptionLeft()
        {
            return Perform(OptionLeft);
        }

        public bool PerformOptionRight()
        {
            return Perform(OptionRight);
        }

        bool Perform(EventHandler handler)
        {
            if (handler == null)
                return false;
            handler(this, EventArgs.Empty);
            return true;
        }
    }
}
