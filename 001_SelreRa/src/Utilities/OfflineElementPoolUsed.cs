namespace SelreRa.Utilities
{
    /// <summary>
    /// Holds how many seats of one element pool are in use. The default is an empty pool name with
    /// zero used.
    /// </summary>
    public class OfflineElementPoolUsed
    {
        public string ElementPool { get; set; }
        public int TotalUsed { get; set; }

        public OfflineElementPoolUsed()
        {
            ElementPool = "";
            TotalUsed = 0;
        }

        public OfflineElementPoolUsed(string elementPool, int used)
        {
            ElementPool = elementPool;
            TotalUsed = used;
        }
    }
}
