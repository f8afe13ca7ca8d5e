/*
 * A file attached to a field. Its name and size raise change notifications, while its bytes and id
 * are plain properties, and the bytes stay null until content is loaded.
 */
using System;

namespace PasswordManager.Data
{
    public class DataFile : Services.NotifyBase
    {
        public string fileName
        {
            get { return _fileName; }
            set { setProperty(ref _fileName, value); }
        }

        private long _fileSize = 0;
        public long fileSize
        {
            get { return _fileSize; }
            set { setProperty(ref _fileSize, value); }
        }

        public byte[]? fileBytes { get; set; } = null;
        public Guid fileId { get; set; } = Guid.Empty;

        private string _fileName = "";
    }
}
