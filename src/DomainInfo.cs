namespace reconfigurator
{
	/// <summary>
	/// Class to store domain information.
	/// </summary>
	public class DomainInfo
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The domain name.</param>
		/// <param name="id">The domain id.</param>
		public DomainInfo( string name, string id ) :
			this( name, name, "", id )
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The domain name.</param>
		/// <param name="publicName">The domain public name.</param>
		/// <param name="domainId">The windows domain id.</param>
		/// <param name="id">The domain id.</param>
		public DomainInfo( string name, string publicName, string domainId, string id )
		{
			// The short constructor passes the name again as the public name and an empty windows
			// domain id.
			m_name = name;
			// The public name may differ from the name given first.
			m_publicName = publicName;
			// An empty string here means no windows domain id was given.
			m_domainId = domainId;
			// This id is separate from the windows domain id above.
			m_id = id;
		}

		/// <summary>
		/// Read only property for the domain name.
		/// </summary>
		public string	Name
		{
			get
			{
				return m_name;
			}
		}

		/// <summary>
		/// Read only property for the domain public name.
		/// </summary>
		public string	PublicName
		{
			get
			{
				return m_publicName;
			}
		}

		/// <summary>
		/// Read only property for the windows domain id.
		/// </summary>
		public string	DomainId
		{
			get
			{
				return m_domainId;
			}
		}

		/// <summary>
		/// Read only property for the domain id.
		/// </summary>
		public string	Id
		{
			get
			{
				return m_id;
			}
		}

		/// <summary>Member variable to store the domain name.</summary>
		protected string	m_name;

		/// <summary>Member variable to store the domain public name.</summary>
		protected string	m_publicName;

		/// <summary>Member variable to store the windows domain id.</summary>
		protected string	m_domainId;

		/// <summary>Member variable to store the domain id.</summary>
		protected string	m_id;
	}
}
