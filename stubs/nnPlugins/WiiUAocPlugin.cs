// Stand-in for WiiUAocPlugin of Nintendo's WiiU-nnPlugins package: add-on content (DLC) and the eShop switch.
// Billing: nothing is purchased and no title is owned unless a test records a purchase; the eShop is never opened.
using System;
using System.Collections.Generic;
using System.Text;

public static class WiiUAocPlugin
{
	public enum AOCStatus { AOC_STATUS_OK = 0, AOC_STATUS_NOT_FOUND = -1 }
	public enum FSStatus { FS_STATUS_OK = 0 }

	public struct AOC_TitleListType
	{
		public ulong titleId;
	}

	public unsafe struct SysEShopArgsIn
	{
		public byte* cp_Query;
		public uint querySize;
	}

	// The game's add-on content title (the game is 0005000010183000).
	public const ulong AocTitleId = 0x0005000C10183000;

	static readonly HashSet<ushort> purchased = new HashSet<ushort>();

	// Only a test may buy: records the content index (the game checks 16..21) as purchased.
	public static void RecordPurchaseForTest(ushort contentIndex)
	{
		purchased.Add(contentIndex);
	}

	public static void ClearPurchasesForTest()
	{
		purchased.Clear();
	}

	static AOCStatus Owned(ulong titleId)
	{
		return titleId == AocTitleId && purchased.Count > 0 ? AOCStatus.AOC_STATUS_OK : AOCStatus.AOC_STATUS_NOT_FOUND;
	}

	public static AOCStatus AOC_Intialize(uint capacity, ref AOCStatus status, ref FSStatus fsStatus)
	{
		status = AOCStatus.AOC_STATUS_OK;
		fsStatus = FSStatus.FS_STATUS_OK;
		return status;
	}

	public static AOCStatus AOC_ListTitle(ref uint titleCount, ref AOC_TitleListType[] list, uint capacity)
	{
		titleCount = 0;
		if (Owned(AocTitleId) != AOCStatus.AOC_STATUS_OK || capacity == 0)
			return AOCStatus.AOC_STATUS_NOT_FOUND;
		list[0].titleId = AocTitleId;
		titleCount = 1;
		return AOCStatus.AOC_STATUS_OK;
	}

	public static AOCStatus AOC_OpenTitle(ref byte[] transferId, ref AOC_TitleListType title)
	{
		return Owned(title.titleId);
	}

	public static AOCStatus AOC_GetPurchaseInfo(ref bool[] isPurchased, ulong titleId, ushort[] contentIdx, uint count)
	{
		AOCStatus status = Owned(titleId);
		for (int i = 0; i < count; i++)
			isPurchased[i] = status == AOCStatus.AOC_STATUS_OK && purchased.Contains(contentIdx[i]);
		return status;
	}

	public static AOCStatus AOC_Close(ref AOC_TitleListType title)
	{
		return Owned(title.titleId);
	}

	public static AOCStatus AOC_Finalize(ref AOCStatus status, ref FSStatus fsStatus)
	{
		status = AOCStatus.AOC_STATUS_OK;
		fsStatus = FSStatus.FS_STATUS_OK;
		return status;
	}

	// Logs the request; there is no eShop to switch to.
	public static unsafe void SYSSwitchToEShop(ref SysEShopArgsIn args)
	{
		string query = args.cp_Query == null ? "" : Encoding.ASCII.GetString(args.cp_Query, (int)args.querySize);
		WiiUnnPlugins.DebugPrint("WiiUAocPlugin", "SYSSwitchToEShop(" + query + "): no eShop here, staying in the game.");
	}
}
