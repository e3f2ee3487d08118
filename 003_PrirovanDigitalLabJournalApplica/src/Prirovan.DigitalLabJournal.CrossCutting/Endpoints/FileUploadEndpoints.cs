namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class FileUploadEndpoints
{
    public string UploadFile() => "files";
}
