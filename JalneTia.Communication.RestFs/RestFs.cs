/*
 * Wires one set of file-system endpoint objects for a single user from a context and a shared HTTP
 * client. The constructor derives every endpoint address from the context's API URI and user name,
 * so all resources target the same base path and reuse one client. The properties then hand
 * callers these prebuilt objects. Most resources come in pairs that differ only in addressing an
 * item by resource id or by resource alias.
 */
using System;

using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.Resources;

namespace JalneTia.Communication.RestFs
{
    public class RestFs : IRestFs
    {
        public RestFs(IRestFsContext context, IRestFsHttpClient restFsHttpClient)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (restFsHttpClient == null)
            {
                throw new ArgumentNullException("restFsHttpClient");
            }

            // The endpoints copy the context's values at this point, so later changes to the
            // context object do not change their addresses.
            this.Context = context;

            // With ApiUri X and user name bob this pattern reads X/fs/bob/resource/{0}. The
            // placeholder is left for the URI builder to fill with a resource id, and the user
            // name is inserted as is.
            this.FsResource = new FsResource(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resource/{0}"), restFsHttpClient);
            // Uses the same class as the line above; only the resourceAlias path segment differs.
            this.FsResourceAlias = new FsResource(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resourceAlias/{0}"), restFsHttpClient);

            this.FsResourceChildren = new FsResourceChildren(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resource/{0}/children"), restFsHttpClient);
            this.FsResourceAliasChildren = new FsResourceChildren(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resourceAlias/{0}/children"), restFsHttpClient);

            this.FsResourceChildrenMove = new FsResourceChildrenMove(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resource/{0}/children/move"), restFsHttpClient);
            this.FsResourceAliasChildrenMove = new FsResourceChildrenMove(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resourceAlias/{0}/children/move"), restFsHttpClient);

            this.FsResourceChildrenCopy = new FsResourceChildrenCopy(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resource/{0}/children/copy"), restFsHttpClient);
            this.FsResourceAliasChildrenCopy = new FsResourceChildrenCopy(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resourceAlias/{0}/children/copy"), restFsHttpClient);

            // Blob addresses use their own segment, and FsBlob adds the download token itself.
            this.FsBlob = new FsBlob(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/blob/{0}"), restFsHttpClient);

            // User info has no per-id part, so it receives a finished address instead of a
            // builder.
            this.FsUserInfo = new FsUserInfo(context.ApiUri + "/fs/" + context.UserName + "/userinfo", restFsHttpClient);

            this.FsResourceShare = new FsResourceShare(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resource/{0}/share"), restFsHttpClient);
            this.FsResourceAliasShare = new FsResourceShare(new UriBuilderByResourceId(context.ApiUri + "/fs/" + context.UserName + "/resourceAlias/{0}/share"), restFsHttpClient);
        }

        public IRestFsContext Context { get; private set; }

        public IFsResource FsResource { get; private set; }

        public IFsResource FsResourceAlias { get; private set; }

        public IFsResource FsResourceChildren { get; private set; }

        public IFsResource FsResourceAliasChildren { get; private set; }

        public IFsResource FsResourceChildrenMove { get; private set; }

        public IFsResource FsResourceAliasChildrenMove { get; private set; }

        public IFsResource FsResourceChildrenCopy { get; private set; }

        public IFsResource FsResourceAliasChildrenCopy { get; private set; }

        public IFsResource FsBlob { get; private set; }

        public IFsResource FsUserInfo { get; private set; }

        public IFsResource FsResourceShare { get; private set; }

        public IFsResource FsResourceAliasShare { get; private set; }
    }
}
