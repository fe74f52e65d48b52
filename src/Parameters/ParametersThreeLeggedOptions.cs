using System;
using System.Threading;
using System.Threading.Tasks;

namespace ParametersServiceDB.Parameters
{
    /// <summary>
    /// Startup options for 3LO users of the Parameters client.
    /// </summary>
    public class ParametersThreeLeggedOptions : ParametersSharedOptions
    {
        /// <summary>
        /// Gets or sets the desktop delegate for 3LO users.
        /// </summary>
        public Func<CancellationToken, Task<string>> DesktopTokenProvider { get; set; }

        /// <summary>
        /// Gets or sets the delegate to invalidate the token.
        /// </summary>
        public Action DesktopTokenInvalidate { get; set; }
    }
}
