/*
 * Binds the mail server's ports to the new address of an IP change and unbinds them on rollback.
 * The constructor asks the mail provider once whether it supports single-IP listening and IPv6,
 * and Commit and Rollback reuse those flags.
 */
using System.Net.Sockets;
using System.Management;
using System.DirectoryServices;
using MailProviderProxy;
using PSA.mailmng;

namespace reconfigurator
{
    class MailSiteReconfigure : IReconfigureIPTransactionEntry
    {
        private IPAddressMap map;
        private bool bListenOnSingleIp;
        private bool bIPv6Supported;

        public MailSiteReconfigure(IPAddressMap _map)
        {
            map = _map;
            MailProviderProxy.MailProviderProxy providerProxy = MailProviderProxy.MailProviderProxy.getMailProvider();
            // The provider is disposed even if a feature query throws.
            try
            {
                bListenOnSingleIp = providerProxy.hasFeature(PSA.mailmng.MailProviderFeature.LISTEN_ON_SINGLE_IP);
                bIPv6Supported = providerProxy.hasFeature(PSA.mailmng.MailProviderFeature.IPV6);
            }
            finally
            {
                if (providerProxy != null)
                    providerProxy.Dispose();
            }
        }

        public void Commit()
        {
            // IPv4 addresses always qualify, but IPv6 addresses qualify only with provider
            // support; for example, an IPv6 address without that support runs nothing.
            if (bListenOnSingleIp && (bIPv6Supported || AddressFamily.InterNetwork == map.New.Address.AddressFamily))
                Utility.execUtil("mailmng.exe", "--assign-ports-to-ip --ip=" + map.New.Address.ToString(), false);
        }

        public void Rollback()
        {
            // This uses the same condition and address as Commit, so it removes ports only where
            // Commit would have assigned them.
            if (bListenOnSingleIp && (bIPv6Supported || AddressFamily.InterNetwork == map.New.Address.AddressFamily))
                Utility.execUtil("mailmng.exe", "--remove-ports-from-ip --ip=" + map.New.Address.ToString(), false);
        }
    }
}
