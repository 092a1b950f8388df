/*
 * Picks one sync action for a single path from the archived state, the client scan node and the
 * server scan node held by the matrix. CreateAction first reads the server node's exclusion state.
 * Explicit exclusion leads to the excluded family and implicit exclusion to the placeholder
 * family. Anything else, including a missing server node, leads to the normal family. Each family
 * then branches on which inputs are null, which are containers, and whether content hashes or
 * etags agree. The inputs are fixed at construction, and every action receives the same four
 * values, so no call is needed before CreateAction.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;
using JalneTia.PcSync.Logic.Sync.Core.Action.Excluded;
using JalneTia.PcSync.Logic.Sync.Core.Action.Placeholder;
using JalneTia.PcSync.Logic.Sync.Core.Action.Normal;

namespace JalneTia.PcSync.Logic.Sync.Core.Action
{
    /// <summary>
    /// Caches nothing: each CreateAction call walks the decision tree again and returns a newly
    /// constructed action.
    /// </summary>
    public class SyncMatrix : ISyncMatrix
    {
        #region --Attributes (private)--

        /// <summary>
        /// Any of the three inputs may be null, meaning that side has no entry; deeper branch
        /// methods dereference them only after their callers have made the null checks.
        /// </summary>
        private readonly IArchiveData archiveData;
        private readonly IClientScanNode clientScanNode;
        private readonly IServerScanNode serverScanNode;
        /// <summary>
        /// Passed unchanged to every action constructor.
        /// </summary>
        private readonly bool hasNestedAdditionsOrModifications;

        #endregion

        #region --Constructors (public)--

        /// <summary>
        /// Stores the inputs as given, without validation; all decisions are made later in
        /// CreateAction.
        /// </summary>
        public SyncMatrix(IArchiveData archiveData, IClientScanNode clientScanNode,
            IServerScanNode serverScanNode, bool hasNestedAdditionsOrModifications)
        {
            this.archiveData = archiveData;
            this.clientScanNode = clientScanNode;
            this.serverScanNode = serverScanNode;
            this.hasNestedAdditionsOrModifications = hasNestedAdditionsOrModifications;
        }

        #endregion
        #region --Methods (public)--

        /// <summary>
        /// Exclusion is decided by the server node alone. With a null server node, or a state other
        /// than Explicitly or Implicitly, the path goes to the normal family.
        /// </summary>
        public ISyncAction CreateAction()
        {
            if (serverScanNode != null)
            {
                // TotalDigest is dereferenced without a check, so a non-null server node must
                // carry one or this line throws.
                ServerScanDataExclusionState state = serverScanNode.TotalDigest.ExclusionState;

                // Explicit exclusion is tested first, but state is a single value, so at most one
                // of the two tests can match.
                if (ServerScanDataExclusionState.Explicitly == state)
                {
                    return CreateExcludedAwildCwildSdir();
                }

                if (ServerScanDataExclusionState.Implicitly == state)
                {
                    return CreatePlaceholderAwildCwildSdir();
                }
            }

            return CreateNormalAwildCwildSwild();
        }

        #endregion
        #region --Methods (private, excluded)--

        /// <summary>
        /// Archive data, when present, decides on its own and the client kind is ignored. Only
        /// without archive data does the client node split the case into container, non-container
        /// or absent.
        /// </summary>
        private ISyncAction CreateExcludedAwildCwildSdir()
        {
            if (archiveData != null)
            {
                return new ExcludedAnotblankCwildSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (clientScanNode != null)
            {
                if (clientScanNode.IsContainer)
                {
                    return new ExcludedAblankCdirSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                }
                else
                {
                    return new ExcludedAblankCfile1Sdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                }
            }
            return new ExcludedAblankCblankSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
        }

        #endregion
        #region --Methods (private, placeholder)--

        /// <summary>
        /// Archive kind matters only when the client node is a container; for an absent or
        /// non-container client, only archive presence is checked. Example: a client container plus
        /// archive data whose IsDir is false gives PlaceholderAfile1CdirSdir.
        /// </summary>
        private ISyncAction CreatePlaceholderAwildCwildSdir()
        {
            if (clientScanNode == null)
            {
                if (archiveData == null)
                {
                    return new PlaceholderAblankCblankSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                }
                else
                {
                    return new PlaceholderAnotblankCblankSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                }
            }
            else
            {
                if (!clientScanNode.IsContainer)
                {
                    if (archiveData == null)
                    {
                        return new PlaceholderAblankCfile1Sdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new PlaceholderAnotblankCfile1Sdir(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
                else
                {
                    if (archiveData == null)
                    {
                        return new PlaceholderAblankCdirSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                    }
                    if (archiveData.IsDir)
                    {
                        return new PlaceholderAdirCdirSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new PlaceholderAfile1CdirSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                    }
                }
            }
        }

        #endregion
        #region --Methods (private, normal)--

        /// <summary>
        /// Splits first on the archive (null, directory, otherwise file) and then on the client
        /// (null, container, otherwise file). It hands each case to one of ten helpers that add the
        /// server split: one helper per cell of the three-by-three grid, with the file/file cell
        /// split in two by content hash.
        /// </summary>
        private ISyncAction CreateNormalAwildCwildSwild()
        {
            if (archiveData == null)
            {
                if (clientScanNode == null)
                {
                    return CreateNormalAblankCblankSwild();
                }
                if (clientScanNode.IsContainer)
                {
                    return CreateNormalAblankCdirSwild();
                }
                return CreateNormalAblankCfile1Swild();
            }
            if (archiveData.IsDir)
            {
                if (clientScanNode == null)
                {
                    return CreateNormalAdirCblankSwild();
                }
                if (clientScanNode.IsContainer)
                {
                    return CreateNormalAdirCdirSwild();
                }
                return CreateNormalAdirCfile1Swild();
            }
            // From here archive data is non-null and IsDir is false, so it is handled as a file.
            if (clientScanNode == null)
            {
                return CreateNormalAfile1CblankSwild();
            }
            if (clientScanNode.IsContainer)
            {
                return CreateNormalAfile1CdirSwild();
            }
            // Both sides are files. Equal Cdash64 strings (ordinal, case-sensitive) go to
            // CreateNormalAfile1Cfile1Swild, and any difference goes to
            // CreateNormalAfile1Cfile2Swild. The later helpers rely on this split when they
            // compare the server hash.
            if (archiveData.Cdash64.Equals(clientScanNode.Data.Cdash64, StringComparison.Ordinal))
            {
                return CreateNormalAfile1Cfile1Swild();
            }
            return CreateNormalAfile1Cfile2Swild();
        }

        /// <summary>
        /// Each helper from here ends the tree with the same server split: a null server node, a
        /// container, or otherwise a file, where the file case may compare content further.
        /// </summary>
        private ISyncAction CreateNormalAblankCblankSwild()
        {
            if (serverScanNode == null)
            {
                return new NormalAblankCblankSblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAblankCblankSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            return new NormalAblankCblankSfile1(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
        }

        private ISyncAction CreateNormalAblankCdirSwild()
        {
            if (serverScanNode == null)
            {
                return new NormalAblankCdirSblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAblankCdirSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            return new NormalAblankCdirSfile1(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
        }

        private ISyncAction CreateNormalAblankCfile1Swild()
        {
            if (serverScanNode == null)
            {
                return new NormalAblankCfile1Sblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAblankCfile1Sdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            else
            {
                // With no archive entry, the server file is compared with the client file. A Cdash
                // built from the server's ContentEtag is compared ordinally with the client's
                // Cdash64: equal picks the Sfile1Sh action, different picks the Sfile2Sh action.
                try
                {
                    if (new Cdash(serverScanNode.Data.ContentEtag).Cdash64.Equals(clientScanNode.Data.Cdash64,
                        StringComparison.Ordinal))
                    {
                        return new NormalAblankCfile1Sfile1Sh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new NormalAblankCfile1Sfile2Sh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
                catch (ArgumentException)
                {
                    // If the Cdash constructor rejects the etag with ArgumentException, no hash
                    // comparison is made and no etag fallback is tried, so one action covers both
                    // outcomes.
                    return new NormalAblankCfile1Sfile12Nsh(archiveData, clientScanNode, serverScanNode,
                        hasNestedAdditionsOrModifications);
                }
            }
        }

        private ISyncAction CreateNormalAdirCblankSwild()
        {
            if (serverScanNode == null)
            {
                return new NormalAdirCblankSblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAdirCblankSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            return new NormalAdirCblankSfile1(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
        }

        private ISyncAction CreateNormalAdirCdirSwild()
        {
            if (serverScanNode == null)
            {
                return new NormalAdirCdirSblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAdirCdirSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            return new NormalAdirCdirSfile1(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
        }

        private ISyncAction CreateNormalAdirCfile1Swild()
        {
            if (serverScanNode == null)
            {
                return new NormalAdirCfile1Sblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAdirCfile1Sdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            else
            {
                try
                {
                    // Same test as with no archive entry: the archive entry is a directory, so the
                    // server hash is compared with the client file's Cdash64.
                    if (new Cdash(serverScanNode.Data.ContentEtag).Cdash64.Equals(clientScanNode.Data.Cdash64,
                        StringComparison.Ordinal))
                    {
                        return new NormalAdirCfile1Sfile1Sh(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new NormalAdirCfile1Sfile2Sh(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                    }
                }
                catch (ArgumentException)
                {
                    // An etag that Cdash rejects maps straight to the single Nsh action.
                    return new NormalAdirCfile1Sfile12Nsh(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                }
            }
        }

        private ISyncAction CreateNormalAfile1CblankSwild()
        {
            if (serverScanNode == null)
            {
                return new NormalAfile1CblankSblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAfile1CblankSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            else
            {
                try
                {
                    // The client side is absent, so the server hash is compared with the archived
                    // Cdash64. A match picks the Nshorsh action, and any other value picks
                    // Sfile2Sh.
                    if (new Cdash(serverScanNode.Data.ContentEtag).Cdash64.Equals(archiveData.Cdash64,
                        StringComparison.Ordinal))
                    {
                        return new NormalAfile1CblankSfile1Nshorsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new NormalAfile1CblankSfile2Sh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
                catch (ArgumentException)
                {
                    // When Cdash throws, the raw ContentEtag strings of archive and server are
                    // compared instead. A match reaches the same Nshorsh action as the hash path,
                    // so that action can come from either route.
                    if (archiveData.ContentEtag.Equals(serverScanNode.Data.ContentEtag, StringComparison.Ordinal))
                    {
                        return new NormalAfile1CblankSfile1Nshorsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new NormalAfile1CblankSfile12Nsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
            }
        }

        private ISyncAction CreateNormalAfile1CdirSwild()
        {
            if (serverScanNode == null)
            {
                return new NormalAfile1CdirSblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAfile1CdirSdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            else
            {
                try
                {
                    // Same server-against-archive hash test and etag fallback as with an absent
                    // client; the client container takes no part in the comparison.
                    if (new Cdash(serverScanNode.Data.ContentEtag).Cdash64.Equals(archiveData.Cdash64,
                        StringComparison.Ordinal))
                    {
                        return new NormalAfile1CdirSfile1Nshorsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new NormalAfile1CdirSfile2Sh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
                catch (ArgumentException)
                {
                    if (archiveData.ContentEtag.Equals(serverScanNode.Data.ContentEtag, StringComparison.Ordinal))
                    {
                        return new NormalAfile1CdirSfile1Nshorsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new NormalAfile1CdirSfile12Nsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
            }
        }

        /// <summary>
        /// Reached only when the archive and the client share the same Cdash64.
        /// </summary>
        private ISyncAction CreateNormalAfile1Cfile1Swild()
        {
            if (serverScanNode == null)
            {
                return new NormalAfile1Cfile1Sblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAfile1Cfile1Sdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            else
            {
                // This etag comparison needs no Cdash and runs first, so an unchanged etag yields
                // Sfile1 even for an etag the Cdash constructor would reject.
                if (archiveData.ContentEtag.Equals(serverScanNode.Data.ContentEtag, StringComparison.Ordinal))
                {
                    return new NormalAfile1Cfile1Sfile1(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
                }
                else
                {
                    try
                    {
                        // Etags differ but the hashes agree, which goes to the ArchiveRework
                        // action. Example: archive etag X and server etag Y, with Y's Cdash64
                        // equal to the archive's, ends here.
                        if (new Cdash(serverScanNode.Data.ContentEtag).Cdash64.Equals(archiveData.Cdash64,
                            StringComparison.Ordinal))
                        {
                            return new NormalAfile1Cfile1Sfile1ShArchiveRework(archiveData, clientScanNode,
                                serverScanNode, hasNestedAdditionsOrModifications);
                        }
                        else
                        {
                            return new NormalAfile1Cfile1Sfile2Sh(archiveData, clientScanNode, serverScanNode,
                                hasNestedAdditionsOrModifications);
                        }
                    }
                    catch (ArgumentException)
                    {
                        // Reached only when the etags differ and Cdash rejects the server etag.
                        return new NormalAfile1Cfile1Sfile12Nsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
            }
        }

        private ISyncAction CreateNormalAfile1Cfile2Swild()
        {
            if (serverScanNode == null)
            {
                return new NormalAfile1Cfile2Sblank(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            if (serverScanNode.IsContainer)
            {
                return new NormalAfile1Cfile2Sdir(archiveData, clientScanNode, serverScanNode, hasNestedAdditionsOrModifications);
            }
            else
            {
                try
                {
                    // Built once and reused for both comparisons below; an ArgumentException here
                    // skips both and goes to the catch.
                    string cdash = new Cdash(serverScanNode.Data.ContentEtag).Cdash64;

                    // The caller already found the archive and client Cdash64 different, so the
                    // server hash can equal at most one of them and the test order does not change
                    // the result. Matching the archive gives Sfile1Nshorsh, matching the client
                    // gives Sfile2Sh, and neither gives Sfile3Sh.
                    if (cdash.Equals(archiveData.Cdash64, StringComparison.Ordinal))
                    {
                        return new NormalAfile1Cfile2Sfile1Nshorsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                    else if (cdash.Equals(clientScanNode.Data.Cdash64, StringComparison.Ordinal))
                    {
                        return new NormalAfile1Cfile2Sfile2Sh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new NormalAfile1Cfile2Sfile3Sh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
                catch (ArgumentException)
                {
                    // The fallback compares raw etags with the archive only, never with the
                    // client. A match gives the same Sfile1Nshorsh action as the hash path, and
                    // anything else gives Sfile123Nsh.
                    if (archiveData.ContentEtag.Equals(serverScanNode.Data.ContentEtag, StringComparison.Ordinal))
                    {
                        return new NormalAfile1Cfile2Sfile1Nshorsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                    else
                    {
                        return new NormalAfile1Cfile2Sfile123Nsh(archiveData, clientScanNode, serverScanNode,
                            hasNestedAdditionsOrModifications);
                    }
                }
            }
        }

        #endregion
    }
}
