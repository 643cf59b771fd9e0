using System;

namespace PMSerializable
{
	/// <summary>
	/// The string under which a member is stored in data; without one, the member's own name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeAttribute : Attribute
	{
		public readonly string Name;

		public SerializeAttribute(string name = null)
		{
			Name = name;
		}
	}
}
