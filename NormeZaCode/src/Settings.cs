namespace NormeZa.Code
{
    public class Settings
    {
        public string DialogTitleForErrors
        {
            get { return "NormeZa"; }
        }

        /// <summary>
        /// How the radio service's message for a failed logon starts.
        /// </summary>
        public string LogonFailedStartString
        {
            get { return "Logon failed"; }
        }

        /// <summary>
        /// What the markup passes as what for an artist's station.
        /// </summary>
        public string PlayArtistMcmlString
        {
            get { return "Artist"; }
        }
    }
}
