/*
 * Exposes view models as properties, each resolving its interface from the Autofac container on
 * every read. Whether the same object comes back depends on the container's registrations. A null
 * resolution becomes an InvalidOperationException naming the property, so callers never receive
 * null.
 */
using Autofac;
using SmartDriveSync.Interfaces;

namespace SmartDriveSync.Models
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Every property read goes through this container, so it must stay usable for as long as
        /// the locator is used.
        /// </summary>
        private readonly IContainer container;

        public ViewModelLocator(IContainer container)
        {
            this.container = container;
        }

        public ISyncFolderSelectionViewModel SyncFolderSelectionViewModel
        {
            get
            {
                // Every property follows this pattern. An unregistered interface already fails
                // inside Resolve, before the null check is reached.
                var vm = container.Resolve<ISyncFolderSelectionViewModel>();
                if (vm == null)
                {
                    throw new System.InvalidOperationException("SyncFolderSelectionViewModel not found");
                }
                return vm;
            }
        }

        public IUserDataViewModel UserDataViewModel
        {
            get
            {
                var vm = container.Resolve<IUserDataViewModel>();
                if (vm == null)
                {
                    throw new System.InvalidOperationException("UserDataViewModel not found");
                }
                return vm;
            }
        }

        public ISpaceViewModel SpaceViewModel
        {
            get
            {
                var vm = container.Resolve<ISpaceViewModel>();
                if (vm == null)
                {
                    throw new System.InvalidOperationException("SpaceViewModel not found");
                }
                return vm;
            }
        }

        public IContextMenuViewModel ContextMenuViewModel
        {
            get
            {
                var vm = container.Resolve<IContextMenuViewModel>();
                if (vm == null)
                {
                    throw new System.InvalidOperationException("ContextMenuViewModel not found");
                }
                return vm;
            }
        }

        /// <summary>
        /// Because this is resolved on each read like the others, reading the property twice may
        /// give two objects under a per-dependency registration.
        /// </summary>
        public IMainWindowViewModel MainWindowViewModel
        {
            get
            {
                var vm = container.Resolve<IMainWindowViewModel>();
                if (vm == null)
                {
                    throw new System.InvalidOperationException("MainWindowViewModel not found");
                }
                return vm;
            }
        }

        public IInfoViewModel InfoViewModel
        {
            get
            {
                var vm = container.Resolve<IInfoViewModel>();
                if (vm == null)
                {
                    throw new System.InvalidOperationException("InfoViewModel not found");
                }
                return vm;
            }
        }
    }
}
