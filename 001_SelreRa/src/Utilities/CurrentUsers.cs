namespace SelreRa.Utilities
{
    /// <summary>
    /// Holds one user's terminal and licence entry.
    /// </summary>
    public class CurrentUsers
    {
        public string User { get; set; }
        public string Terminal { get; set; }
        public string License { get; set; }

        public CurrentUsers(string user, string terminal, string license)
        {
            User = user;
            Terminal = terminal;
            License = license;
        }
    }
}
