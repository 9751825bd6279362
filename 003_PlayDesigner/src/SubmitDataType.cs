namespace PlayDesigner
{
    /// <summary>
    /// What goes with a KCD submitted over FTP (MainWindow.SubmitKCDUsingFTP hands it to
    /// AsynchronousFtpUploader.SubmitKCD). The callers set no fields of it.
    /// </summary>
    public class SubmitDataType
    {
    }
}
