/*
 * Context carries the session that every call uses. The other eleven properties are IFsResource
 * endpoints: five pairs of a plain form and an Alias form, plus FsUserInfo on its own.
 */
using JalneTia.Communication.RestFs.Resources;

namespace JalneTia.Communication.RestFs
{
    /// <summary>
    /// The endpoints of the cloud file server for one user and session.
    /// </summary>
    public interface IRestFs
    {
        IRestFsContext Context { get; }

        IFsResource FsResource { get; }

        IFsResource FsResourceAlias { get; }

        IFsResource FsResourceChildren { get; }

        IFsResource FsResourceAliasChildren { get; }

        IFsResource FsResourceChildrenMove { get; }

        IFsResource FsResourceAliasChildrenMove { get; }

        IFsResource FsResourceChildrenCopy { get; }

        IFsResource FsResourceAliasChildrenCopy { get; }

        IFsResource FsUserInfo { get; }

        IFsResource FsResourceShare { get; }

        IFsResource FsResourceAliasShare { get; }
    }
}
