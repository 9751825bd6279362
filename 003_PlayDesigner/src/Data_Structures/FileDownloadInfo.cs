/*
 * Bundles credentials, paths, name and size for one download; unset members stay null or 0.
 */
namespace PlayDesigner.Data_Structures
{
    public class FileDownloadInfo
    {
        public SFTPCredentials Credentials { get; set; }
        public string Filename { get; set; }
        public string SourcePath { get; set; }
        public string DestinationPath { get; set; }
        public long FileSize { get; set; }
    }

}
