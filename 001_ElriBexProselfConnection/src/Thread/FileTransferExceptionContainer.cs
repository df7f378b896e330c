/*
 * Bundles the source path, destination path and exception of one failed transfer into a single
 * read-only object, so all three can be passed on together.
 */
using System;
using System.Threading;
using System.Web;

using ElriBex.Proself.Connection.Exceptions;
using ElriBex.Common.Resource;

namespace ElriBex.Proself.Connection.Thread
{
    public class FileTransferExceptionContainer
    {
        private Exception e;

        private string srcpath;

        private string dstpath;

        /// <summary>
        /// Values are stored exactly as given, with no null checks.
        /// </summary>
        public FileTransferExceptionContainer(string srcpath, string dstpath,Exception e)
        {
            this.srcpath = srcpath;
            this.dstpath = dstpath;
            this.e = e;
        }

        public string SrcPath
        {
            get { return srcpath; }
        }

        public string DstPath
        {
            get { return dstpath; }
        }

        public Exception Exception
        {
            get { return e; }
        }
    }
}
