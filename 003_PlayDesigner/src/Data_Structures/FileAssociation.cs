namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Every property is null until set, and nothing here checks the values.
    /// </summary>
    public class FileAssociation
    {
        public string Extension { get; set; }     // e.g. ".csv"
        public string ProgId { get; set; }        // e.g. "AppNameFile"
        public string FileTypeDescription { get; set; } // e.g. "CSV file"
        public string ExecutableFilePath { get; set; }  // e.g. typical: "\"C:\\Path\\to\\yourapp.exe\""
    }

}
