/*
 * Builds a tree of selectable folder nodes from a SummaryDirNode hierarchy and keeps their
 * tri-state check marks consistent. The constructor recurses through every child directory, so one
 * call on the root yields the whole tree; the root shows the application name and hides its check
 * box. Setting IsChecked to true or false pushes that value down to all descendants and then walks
 * upward, where each ancestor recomputes itself in VerifyCheckState as its children's common
 * value, or null when they differ.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;

using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;

namespace JalneTia.ConfigWizard.Wizards.Models
{
    /// <summary>
    ///  View model class for selecting folders and subfolders for synchronization
    /// </summary>
    public class SyncFolderSelectionNode : ISyncFolderSelectionNode, INotifyPropertyChanged
    {
        // the application name given as a parameter to the ctor
        private readonly string applicationName;

        // reflects the Checked property of the corresponding view. 
        private bool? isChecked = false;

        /// <summary>
        ///  Initializes a new instance of the <see cref="SyncFolderSelectionNode"/> class
        ///  and creates the nodes for all subfolders of the given directory node.
        /// </summary>
        public SyncFolderSelectionNode(SummaryDirNode summaryDirNode, string applicationName)
        {
            // An empty name is rejected as well as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(applicationName))
            {
                throw new ArgumentNullException("applicationName");
            }

            this.applicationName = applicationName;

            // Children must exist before CreateSyncFolderSelectionNode runs, because setting
            // IsChecked there iterates Children.
            Children = new ObservableCollection<ISyncFolderSelectionNode>();
            CreateSyncFolderSelectionNode(summaryDirNode);
        }

        #region interface ISyncFolderSelectionNode

        // Used for property change notifications.
        public event PropertyChangedEventHandler PropertyChanged;

        public string MappedName { get; private set; }

        public string DisplayName { get; private set; }

        public string BytesCount { get; private set; }

        public string BytesCountCumulated { get; private set; }

        public ISyncFolderSelectionNode Parent { get; private set; }

        public ObservableCollection<ISyncFolderSelectionNode> Children { get; private set; }

        public Visibility CheckBoxVisiblity { get; private set; }

        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }
            
            set
            {
                SetIsChecked(value, true, true);
            }
        }

        public bool IsExpanded { get; private set; }

        public Visibility IsVisible { get; private set; }
        #endregion

        #region public void SetIsChecked(bool? value, bool updateChildren, bool updateParent) 
        /// <summary>
        /// updateChildren pushes a definite value down and updateParent makes ancestors recompute;
        /// returning early on an unchanged value also stops parent and child updates from bouncing
        /// back and forth.
        /// </summary>
        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == isChecked)
            {
                return;
            }

            this.isChecked = value;
            if (updateChildren && isChecked.HasValue)
            {
                foreach (ISyncFolderSelectionNode folderSelectionNode in Children)
                {
                    // Children are told not to update the parent, so the parent is not re-verified
                    // once per child while its own change is still in progress.
                    folderSelectionNode.SetIsChecked(isChecked, true, false);
                }
            }

            if (updateParent && Parent != null)
            {
                // When this node becomes false and every sibling is false too, the parent is set
                // to null rather than false, and the usual VerifyCheckState call is skipped.
                if (value.HasValue && !value.Value)
                {
                    if (Parent.Children.All(child => child.IsChecked == false && child.IsChecked != null))
                    {
                        Parent.IsChecked = null;
                        RaisePropertyChanged("IsChecked");
                        return;
                    }
                }

                Parent.VerifyCheckState();
           }
        
           RaisePropertyChanged("IsChecked");
        }
        #endregion

        public void VerifyCheckState()
        {
            if (Children.Count == 0)
            {
                return;
            }

            bool? state = Children[0].IsChecked;
            // Example: children true, true give true; true, false or true, null give null. The
            // result is not pushed back down, which would overwrite mixed children, but keeps
            // moving up to the root.
            if (Children.Select(child => child.IsChecked).Any(current => state != current))
            {
                state = null;
            }

            SetIsChecked(state, false, true);
        }

        #region private void CreateSyncFolderSelectionNode(SummaryDirNode summaryDirNode)
        private void CreateSyncFolderSelectionNode(SummaryDirNode summaryDirNode)
        {
            if (summaryDirNode == null)
            {
                return;
            }

            // The root node has no parent and shows the application name instead of a directory
            // name.
            DisplayName = summaryDirNode.Parent != null ? summaryDirNode.DisplayName : applicationName;
            // Without a mapped name the lowercased display name is used, so "Photos" becomes
            // "photos".
            MappedName = !string.IsNullOrEmpty(summaryDirNode.MappedName) ? 
                                      summaryDirNode.MappedName : 
                                      DisplayName.ToLower(CultureInfo.InvariantCulture);
            this.BytesCount = string.Empty;
            this.BytesCountCumulated = string.Empty;
            // Runs while Children is still empty and Parent still null, since Parent is set by an
            // object initializer after the child's constructor returns, so nothing propagates
            // during construction.
            IsChecked = summaryDirNode.IsChecked;

            if (summaryDirNode.Parent != null)
            {
                CheckBoxVisiblity = Visibility.Visible;
                IsVisible = Visibility.Visible;  
                // Setting Visibility to Visible is redundant, but added for code clarity
            }
            else
            {
                CheckBoxVisiblity = Visibility.Collapsed;
                IsExpanded = true;
                IsVisible = Visibility.Collapsed;
                RaisePropertyChanged("IsExpanded");
            }

            RaisePropertyChanged("CheckBoxVisiblity");

            // Create tree Elements by creating subfolder Elements and add them into the Children collection
            foreach (SyncFolderSelectionNode syncFolderSelectionNode in
                     summaryDirNode.Children.Select(child => new SyncFolderSelectionNode(child, applicationName)
                                                               {
                                                                   Parent = this 
                                                               }))
            {
                Children.Add(syncFolderSelectionNode);
            }
        }

        #endregion
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
