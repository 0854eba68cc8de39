/*
 * Supplies a BACnet object whose createObject always returns the same data-link INI section.
 * Constructor arguments pass to the base class and do not change the section's contents.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
	class BACnetObject_DataLink : BACnetObject
	{
		public BACnetObject_DataLink()
			: base()
		{

		}

		public BACnetObject_DataLink(int objID, string objName, string description, bool alarming)
			: base(objID, objName, description, alarming)
		{

		}

		//create an ini-file section
		public override BACnetIniSection createObject()
		{
			BACnetIniSection section = new BACnetIniSection("data_link 1");
			section.Add("port_id", "1");
			section.Add("type", "ip");
			section.Add("net_number", "1");
			// 47808 is the standard BACnet/IP UDP port.
			section.Add("udp_port", "47808");
			section.Add("auto_connect", "C2,C12,C14,C15,C16,U3");

			return section;
		}
	}
}
