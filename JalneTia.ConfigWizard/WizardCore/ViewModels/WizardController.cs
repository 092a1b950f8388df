/*
 * Keeps a wizard's ordered list of regular pages, moves between them or to an extra page outside
 * that list, and drives each page's lifecycle hooks. Every page switch goes through the private
 * CurrentPage setter. The setter calls deactivating on the old page and activating on the new one,
 * stores the new page, notifies RaiseCurrentPageChanged, then calls deactivated and activated.
 * Closing takes two steps: StartToCloseWizard records whether confirmation is skipped and reports
 * the result through RaiseResultCodeChanged, and Close then lets the current page veto and
 * notifies the pages. Both callbacks are invoked without a check, so they must be assigned before
 * any navigation or closing, as the WizardViewModelBase constructor does.
 */
namespace JalneTia.ConfigWizard.WizardCore.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using NLog;

    /// <summary>
    /// Implementation of a wizard controller.
    /// </summary>
    public class WizardController : IWizardController
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the pages in the order they were added, and duplicates are kept. Extra pages are
        /// never stored here.
        /// </summary>
        private readonly List<IPageViewModel> regularPages;

        /// <summary>
        /// This index is left alone while an extra page is shown, so offsets stay relative to the
        /// last regular page: at index 1, showing an extra page and then using offset +1 leads to
        /// index 2.
        /// </summary>
        private int currentRegularPageIndex;

        private IPageViewModel currentPage;

        /// <summary>
        /// When true, Close sends OnWizardClosed to the current page separately, because that page
        /// is not in regularPages.
        /// </summary>
        private bool isExtraPageCurrentlyActivated;

        /// <summary>
        /// Set by StartToCloseWizard; when true, Close skips ConfirmToClose.
        /// </summary>
        private bool isClosingSilentlyConfirmed;

        #endregion


        public WizardController()
        {
            Logger.Debug("+++");
            this.regularPages = new List<IPageViewModel>();
            // There is no current page until the first activation, and offset 0 keeps index 0, so
            // it shows the first regular page.
            this.currentRegularPageIndex = 0;
            this.isExtraPageCurrentlyActivated = false;
            this.isClosingSilentlyConfirmed = false;
            Logger.Debug("---");
        }

        #region IWizardController Members

        /// <summary>
        /// Callback action to signal a dialog result code.
        /// </summary>
        public Action<bool> RaiseResultCodeChanged { get; set; }

        /// <summary>
        /// Callback action to signal the current page changed.
        /// </summary>
        public Action<IPageViewModel> RaiseCurrentPageChanged { get; set; }

        /// <summary>
        /// Current page getter.
        /// </summary>
        public IPageViewModel CurrentPage
        {
            get
            {
                return this.currentPage;
            }

            private set
            {
                var oldPage = this.currentPage;
                var newPage = value;

                Logger.Debug(CultureInfo.InvariantCulture, "old page type: {0}", oldPage != null ? oldPage.GetType().ToString() : "<null>");
                Logger.Debug(CultureInfo.InvariantCulture, "new page type: {0}", newPage != null ? newPage.GetType().ToString() : "<null>");

                // This is a reference comparison, so activating the page that is already current
                // runs no hooks and sends no notification.
                if (oldPage == newPage)
                {
                    Logger.Debug("page did not change");
                    return;
                }

                if (oldPage != null)
                {
                    this.OnPageDeactivating(oldPage);
                }

                // The new page is not checked for null here, because both public paths supply
                // non-null pages: AddRegularPage and ActivateExtraPage reject null.
                this.OnPageActivating(newPage);

                this.currentPage = newPage;
                // The listener sees the new page after it is stored and after its activating hook
                // has run, but before the activated hooks of either page.
                this.RaiseCurrentPageChanged(newPage);

                if (oldPage != null)
                {
                    this.OnPageDeactivated(oldPage);
                }

                this.OnPageActivated(newPage);
            }
        }

        /// <summary>
        /// Regular pages getter.
        /// </summary>
        public List<IPageViewModel> RegularPages
        {
            get
            {
                return this.regularPages;
            }
        }

        /// <summary>
        /// Is an extra page currently activated getter.
        /// </summary>
        public bool IsExtraPageCurrentlyActivated
        {
            get
            {
                return this.isExtraPageCurrentlyActivated;
            }
        }

        /// <summary>
        /// Is the wizard closing silently getter.
        /// </summary>
        public bool IsClosingSilentlyConfirmed
        {
            get
            {
                return this.isClosingSilentlyConfirmed;
            }
        }

        /// <summary>
        /// Adds the page.
        /// </summary>
        /// <param name="page">The page.</param>
        public void AddRegularPage(IPageViewModel page)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "page type: {0}", page != null ? page.GetType().ToString() : "<null>");

            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // Adding the same page twice keeps both entries, and Close would then call that page's
            // OnWizardClosed twice.
            this.regularPages.Add(page);
        }

        /// <summary>
        /// Activates the page by offset.
        /// </summary>
        /// <param name="offset">The offset.</param>
        public void ActivateRegularPageByOffset(int offset)
        {
            // The index is changed before the range check and keeps the new value even when the
            // check throws. Example: with 3 pages at index 2, offset +1 gives 3, and since 3 <= 3
            // this throws.
            this.currentRegularPageIndex += offset;
            Logger.Debug(CultureInfo.InvariantCulture, "offset: {0}; new index: {1}", offset, this.currentRegularPageIndex);

            if (this.currentRegularPageIndex < 0 ||
                this.regularPages.Count <= this.currentRegularPageIndex)
            {
                throw new InvalidOperationException("failed to navigate; requested index: " + this.currentRegularPageIndex);
            }

            // Returning to a regular page ends the extra-page state.
            this.isExtraPageCurrentlyActivated = false;
            this.CurrentPage = this.regularPages[this.currentRegularPageIndex];
        }

        /// <summary>
        /// Activates the page by object.
        /// </summary>
        /// <param name="page">The page.</param>
        public void ActivateExtraPage(IPageViewModel page)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "page type: {0}", page != null ? page.GetType().ToString() : "<null>");

            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // The regular page index stays as it was, so a later offset navigation continues from
            // the last regular page.
            this.isExtraPageCurrentlyActivated = true;
            this.CurrentPage = page;
        }

        /// <summary>
        /// Starts the closure of the wizard.
        /// </summary>
        /// <param name="isSilentlyConfirmed">When true, every page will close without requesting user confirmation.</param>
        /// <param name="result">The dialog result.</param>
        public void StartToCloseWizard(bool result, bool isSilentlyConfirmed)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "result: {0}; isSilentlyConfirmed: {1}", result, isSilentlyConfirmed);

            // The flag is stored before the callback runs, so a Close triggered from inside that
            // callback already sees it.
            this.isClosingSilentlyConfirmed = isSilentlyConfirmed;
            this.RaiseResultCodeChanged(result);
        }

        /// <summary>
        /// Called by the wizard when the wizard closes.
        /// </summary>
        /// <param name="result">The dialog result.</param>
        /// <returns>False, if one page vetoed to close. Otherwise true.</returns>
        public bool Close(bool result)
        {
            Logger.Debug("+++");

            // When closing is silently confirmed, the || short-circuits and ConfirmToClose is not
            // called. Otherwise the page can veto, and then nothing changes and false is returned.
            if (this.isClosingSilentlyConfirmed || this.CurrentPage.ConfirmToClose())
            {
                Logger.Debug("wizard is closing now ...");

                // The page gets deactivation hooks but no other page is activated, and currentPage
                // keeps its value.
                if (this.CurrentPage != null)
                {
                    this.OnPageDeactivating(this.CurrentPage);
                    this.OnPageDeactivated(this.CurrentPage);

                    // An extra page is notified here because it is absent from the loop below,
                    // while a regular current page is notified in that loop.
                    if (this.isExtraPageCurrentlyActivated)
                    {
                        this.OnWizardClosed(this.CurrentPage, result);
                    }
                }

                // Every regular page gets the result in the order added, including pages that were
                // never shown.
                foreach (var page in this.regularPages)
                {
                    this.OnWizardClosed(page, result);
                }

                Logger.Debug("--- wizard is closed");
                return true;
            }

            Logger.Debug("--- no confirmation to close; wizard kept alive");
            return false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// These helpers log the page type and forward to the page's own hook, so they expect a
        /// non-null page.
        /// </summary>
        private void OnWizardClosed(IPageViewModel page, bool result)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "page type: {0}; result: {1}", page.GetType().ToString(), result);
            page.OnWizardClosed(result);
        }

        private void OnPageActivating(IPageViewModel page)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "page type: {0}", page.GetType());
            page.OnPageActivating();
        }

        private void OnPageActivated(IPageViewModel page)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "page type: {0}", page.GetType());
            page.OnPageActivated();
        }

        private void OnPageDeactivating(IPageViewModel page)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "page type: {0}", page.GetType());
            page.OnPageDeactivating();
        }

        private void OnPageDeactivated(IPageViewModel page)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "page type: {0}", page.GetType());
            page.OnPageDeactivated();
        }

        #endregion
    }
}
