namespace SelreRa.Models
{
    /// <summary>
    /// Class stores information pertaining to each product from the CyveVel file.
    /// </summary>
    public class CyveVel
    {
        #region Constructors

        /// <summary>
        /// This is the constructor for the CyveVel class.
        /// </summary>
        public CyveVel(string prodID, string prodName)
        {
            // Status starts as "None" until a license check updates it; Expiry and offering stay
            // unset.
            ProductID = prodID;
            ProductName = prodName;
            Status = "None";
        }

        /// <summary>
        /// Leaves ProductID null, so callers must tolerate a missing ID.
        /// </summary>
        public CyveVel(string prodName)
        {
            ProductName = prodName;
            Status = "None";
        }

        #endregion

        #region Properties

        public string ProductID { get; set; }
        public string ProductName { get; set; }
        public string Status { get; set; }
        public string ExpiryStr { get; set; }
        public long ExpiryLong { get; set; }
        public string offering { get; set; }

        #endregion
    }
}
