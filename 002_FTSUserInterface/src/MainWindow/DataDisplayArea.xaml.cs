using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Windows.Forms.Integration;

namespace FTSUserInterface.MainWindow
{
    /// <summary>
    /// Interaction logic for DataDisplayArea.xaml
    /// </summary>
    public partial class DataDisplayArea : UserControl, IDisplayArea
    {
        /// <summary>
        /// Stays null until the first Add, so Remove has to treat null as "nothing added yet". Each
        /// host wraps exactly one Forms control and is dropped from both this set and the panel
        /// together.
        /// </summary>
        private HashSet<WindowsFormsHost> _createdHosts = null;

        /// <summary>
        /// Creates a new instance of the <see cref="DataDisplayArea" /> class.
        /// </summary>
        public DataDisplayArea()
        {
            // Must run before any access to DataDisplayPanel, which is only assigned by the
            // generated initialization.
            InitializeComponent();

            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Specifies whether the data display area should be visible.
        /// </summary>
        public bool Show
        {
            get { return Visibility == Visibility.Visible; }
            set
            {
                if(value)
                {
                    Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsed rather than Hidden, so the area gives up its layout space in the
                    // parent while switched off.
                    Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Adds an item to the display area.
        /// </summary>
        /// <param name="item">The item to be added.</param>
        public void Add(System.Windows.Forms.Control item)
        {
            // A new host is made on every call, so adding the same control twice yields two hosts;
            // Remove only takes out the first one it finds.
            WindowsFormsHost newHost = new WindowsFormsHost();
            // Set the background color of the WindowsFormsHost to the system control color.
            newHost.Background = new System.Windows.Media.SolidColorBrush(System.Windows.SystemColors.ControlColor);
            // Set the margin of the WindowsFormsHost to 0px.
            newHost.Margin = new Thickness(0);

            // Assign the active control to the host.
            newHost.Child = item;
            // The host is recorded before it joins the panel, so Remove can later find it by its
            // child.
            AddHost(newHost);

            // Add the host to the panel.
            DataDisplayPanel.Children.Add(newHost);
        }

        /// <summary>
        /// Removes an item from the display area.
        /// </summary>
        /// <param name="item">The item to be removed.</param>
        /// <remarks>
        /// Note that this method will throw an exception if an item is attempted to be removed that was never added.
        /// </remarks>
        public void Remove(System.Windows.Forms.Control item)
        {
            if(_createdHosts == null)
            {
                throw new InvalidOperationException("Cannot remove a control before it has been added.");
            }
            else
            {
                bool targetFound = false;
                foreach(var host in _createdHosts)
                {
                    // Matches by the hosted child, not by host, because callers only hold the
                    // Forms control they passed to Add.
                    if(host.Child.Equals(item))
                    {
                        _createdHosts.Remove(host);
                        DataDisplayPanel.Children.Remove(host);
                        targetFound = true;
                        // Leaving the loop right after removing is required: continuing to
                        // enumerate a HashSet after changing it throws.
                        break;
                    }
                }

                // Removing an unknown control is treated as a caller error, not ignored silently.
                if(targetFound == false)
                {
                    throw new InvalidOperationException("The requested item cannot be removed because it has not been added yet.");
                }
            }
        }

        /// <summary>
        /// Add a newly created WindowsFormsHost to the Display page.
        /// </summary>
        /// <param name="newHost">The host to be added.</param>
        private void AddHost(WindowsFormsHost newHost)
        {
            if(_createdHosts == null)
            {
                _createdHosts = new HashSet<WindowsFormsHost>();
            }

            _createdHosts.Add(newHost);
        }
    }
}
