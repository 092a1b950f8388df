/*
 * Result of an upload, holding a content ETag string.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System;

    public class UploadResult
    {
        public UploadResult(string contentEtag)
        {
            // Null and empty tags are rejected, so every UploadResult that exists carries a
            // non-empty ContentEtag.
            if (string.IsNullOrEmpty(contentEtag))
            {
                throw new ArgumentException("contentEtag must not be null or empty");
            }

            ContentEtag = contentEtag;
        }


        public string ContentEtag { get; private set; }
    }
}
