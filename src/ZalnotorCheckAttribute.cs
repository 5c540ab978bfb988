/*
 * Attribute that gives a check class a title and description, as on
 * CheckZalnotorVirtualHostsSecurity. Both values can be changed after construction.
 */
using System;

namespace reconfigurator
{
	public class ZalnotorCheckAttribute : Attribute
	{
		#region Fields
		protected string m_Title;
		protected string m_Description;
		#endregion
		#region Constructors
		public ZalnotorCheckAttribute(string title, string description)
		{
			m_Title = title;
			m_Description = description;
		}
		#endregion
		#region Properties
		public string Title
		{
			get { return m_Title; }
			set { m_Title = value; }
		}

		public string Description
		{
			get	{ return m_Description; }
			set { m_Description = value; }
		}
		#endregion
	}
}
