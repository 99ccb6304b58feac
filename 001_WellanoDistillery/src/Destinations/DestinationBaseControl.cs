/*
 * Supplies a base WPF user control for destination detail pages. It keeps the help topic chosen at
 * construction and accepts any input by default in Validate. LockWindow and UnLockWindow switch
 * input and the wait cursor, and each subclass supplies Save.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Wellano.Distillery.Common.OnlineHelp;

namespace Wellano.Distillery.Destinations
{
    public abstract class DestinationBaseControl : UserControl, IDestinationUserControl
    {
        private readonly HelpTopics helpTopics;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="topic">The help topic to show the help for.</param>
        public DestinationBaseControl( HelpTopics topic = HelpTopics.DestinationDetails )
        {
            helpTopics = topic;
        }

        public ISite Site { get; set; }

        public event EventHandler Disposed;

        public virtual void Dispose()
        {
        }

        public HelpTopics HelpTopics => helpTopics;

        public virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Disabling the control also blocks input to its child elements. UnLockWindow is the
        /// paired call that restores both settings.
        /// </summary>
        public virtual void LockWindow()
        {
            IsEnabled = false;
            Cursor = Cursors.Wait;
        }

        public virtual void UnLockWindow()
        {
            IsEnabled = true;
            Cursor = Cursors.Arrow;
        }

        public abstract void Save();
    }
}
