/*
 * Notification counts for each area of the portal, plus the envelope that carries them.
 */
namespace Gov2GoXamarin.Models.Indicators
{
    public class IndicatorsResponse
    {
        public int ServicesIndicator { get; set; }
        public int UnreadMessages { get; set; }
        public int ProfileIndicator { get; set; }
        public int GovStoreIndicator { get; set; }
        public int DocumentsIndicator { get; set; }

        /// <summary>
        /// Sum of the five counts, e.g. 2 + 3 + 0 + 1 + 0 = 6, computed on every read rather than
        /// stored.
        /// </summary>
        public int TotalIndicators
        { 
            get
            {
                return ServicesIndicator + UnreadMessages + ProfileIndicator + GovStoreIndicator + DocumentsIndicator;
            }
        }
    }

    public class UserIndicatorsResponseWrapper
    {
        public IndicatorsResponse Data { get; set; }
    }
}
