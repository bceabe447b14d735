namespace DBLibrary.Helper
{
    /// <summary>
    /// A database server and account, as the "MySQL" section of appsettings.json gives them.
    /// </summary>
    public class ContextModel
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public string Uid { get; set; }
        public string Pwd { get; set; }
        public string Database { get; set; }
    }
}
