using System;
using System.Net;


namespace reconfigurator
{
	/// <summary>
	/// Interface to subnet mask.
	/// </summary>
	public class IPMask
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="mask_length">Subnet mask length as number of bits.</param>
		public IPMask( int mask_length )
		{
			// No range check is made here, so a length outside 0 to 32 is stored as given and only
			// fails or misbehaves later when IP builds the dotted form.
			Length = mask_length;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="mask">Subnet mask string as bits or IP address.</param>
		/// <exception cref="System.Exception">Cannot convert mask.</exception>
		protected IPMask( string mask )
		{
			try
			{
				// A dot selects the dotted form; anything else must be a bit count that fits in a
				// byte, so "24" gives 24 and "300" overflows.
				if ( mask.Contains( "." ))
					IP = mask;
				else
					Length = Convert.ToByte( mask );
			}
			catch ( System.FormatException e )
			{
				// Only format errors are wrapped here; an overflowing count or an invalid dotted
				// mask escapes with its own exception.
				throw new System.Exception( "Invalid mask " + mask, e );
			}
		}

		/// <summary>
		/// Interface to the subnet mask as IP address.
		/// </summary>
		public string	IP
		{
			get
			{
				// A zero length is handled apart because shifting a 64-bit value by 32 would still
				// leave the low bits set.
				if ( m_length > 0 )
				{
					long	m;

					m = (0xFFFFFFFFL << (32 - m_length)) & 0xFFFFFFFF;

					m = IPAddress.HostToNetworkOrder( (int)m );

					return new IPAddress( (uint)m ).ToString();
				}

				return "0.0.0.0";
			}

			set
			{
				IPAddress	address;
				long	host;
				long	m;

				address = IPAddress.Parse( value );

				if ( address.Address > 0 )
				{
					host = (uint)IPAddress.NetworkToHostOrder( (int)address.Address );

					m_length = 0;

					m = host;

					// This counts shifts until the low 32 bits clear, which gives the position of
					// the lowest set bit, not the number of set bits.
					while (( m & 0xFFFFFFFF ) != 0 )
					{
						m <<= 1;

						m_length++;
					}

					m = (0xFFFFFFFFL << (32 - m_length)) & 0xFFFFFFFF;

					// Rebuilding the mask from the counted length rejects masks with gaps, such as
					// 255.0.255.0.
					if ( host != m )
						throw new System.Exception( String.Format( "Invalid mask {0}", value ));
				}
				else
					m_length = 0;

				// Set last so that a mask given as dotted text prints back in the same form.
				m_likeIP = true;
			}
		}

		/// <summary>
		/// Interface to the subnet mask as number of bits.
		/// </summary>
		public int Length
		{
			get
			{
				return m_length;
			}

			set
			{
				m_length = value;

				m_likeIP = false;
			}
		}

		/// <summary>
		/// Function to get the string representation of the object.
		/// </summary>
		/// <returns>The string representation of the object.</returns>
		public override string ToString()
		{
			if ( m_likeIP )
				return this.IP;
			else
				return Length.ToString();
		}

		/// <summary>
		/// Function to compare the object.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>True if the same, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			IPMask	other = obj as IPMask;

			return ( other != null ) && ( other.Length == this.Length );
		}

		/// <summary>
		/// Function to parse the subnet mask string.
		/// </summary>
		/// <param name="mask">The subnet mask string to parse.</param>
		/// <returns>IPMask object.</returns>
		public static IPMask Parse( string mask )
		{
			return new IPMask( mask );
		}

		/// <summary>
		///  Constant to define a 0 length subnet mask.
		/// </summary>
		static public readonly IPMask None = new IPMask( 0 );

		/// <summary>Member variable to store the subnet mask length.</summary>
		protected int	m_length;

		/// <summary>Member variable to store if the subnet mask is in IP format.</summary>
		protected bool	m_likeIP;
	}
}
