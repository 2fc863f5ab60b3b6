using UI.Blockers;

namespace Billing
{
    /// <summary>
    /// The game's store.
    /// </summary>
    public class StoreService
    {
        private static readonly StoreService instance = new StoreService();

        private InAppUIBlocker blocker;

        public static StoreService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The map's menu shown while a purchase is under way.
        /// </summary>
        public void SetBlocker(InAppUIBlocker blocker)
        {
            this.blocker = blocker;
        }
    }
}
