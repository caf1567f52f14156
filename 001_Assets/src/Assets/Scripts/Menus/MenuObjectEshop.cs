/*
 * Activate encodes a fixed ASCII query and passes a pinned pointer to it, with its length, to the
 * platform's eShop switch call.
 */
using UnityEngine;

public class MenuObjectEshop : MenuObject 
{
	protected override void Activate()
	{
		string query = "version=1.1.1&scene=aocs&dst_title_id=0005000010183000&src_title_id=0005000010183000";
		byte[] byteArray = System.Text.Encoding. ASCII. GetBytes(query);

		unsafe
		{
			fixed (byte* ptr = &byteArray[0])
			{
				uint size = (uint)byteArray.Length;
				WiiUAocPlugin.SysEShopArgsIn seargsin = new WiiUAocPlugin.SysEShopArgsIn()
				{
					cp_Query = ptr, 
					querySize = size, 
				};
				WiiUAocPlugin.SYSSwitchToEShop(ref seargsin);
			}
		}
	}
}
