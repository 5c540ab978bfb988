// Stand-in for the mail server's provider proxy: the features that the mail server has are the
// names listed, separated by commas, in the environment variable ZALNOTOR_MAIL_FEATURES; none when
// it is unset.
using System;
using PSA.mailmng;

namespace PSA.mailmng
{
	public enum MailProviderFeature { LISTEN_ON_SINGLE_IP, IPV6 }
}

namespace MailProviderProxy
{
	public class MailProviderProxy : IDisposable
	{
		private string[] features;

		public static MailProviderProxy getMailProvider()
		{
			MailProviderProxy proxy = new MailProviderProxy();
			proxy.features = (Environment.GetEnvironmentVariable("ZALNOTOR_MAIL_FEATURES") ?? "").Split(',');
			return proxy;
		}

		public bool hasFeature(MailProviderFeature feature)
		{
			return Array.IndexOf(features, feature.ToString()) >= 0;
		}

		public void Dispose()
		{
		}
	}
}
