namespace Prirovan.DigitalLabJournal.Application.Common.Models;

public sealed class FileMetaData;
