/* Stand-in for Nintendo's native WiiU-nnPlugins library: exactly the functions that
   001_Assets/src/WiiUAccountSystemPlugin.cs and WiiUAutoConnectPlugin.cs DllImport.
   Account system: one local account (slot 1, also the current slot 254) with a Mii name,
   a principal id and a server token; parental control check on, online play allowed.
   eCommerce tokens are refused (no shop). Auto-connect: connecting always succeeds at once.
   Built by nnPlugins.csproj with cc -shared -fPIC into libWiiU-nnPlugins.so. */
#include <stdint.h>
#include <string.h>

typedef struct { int32_t isFail; int32_t netErrorCode; } nnPluginResult; /* isFail: 4-byte BOOL */

#define SLOT 1
#define SLOT_CURRENT 254
#define ERR_NO_ACCOUNT 1022000 /* any non-zero code */
#define MII_NAME_SIZE 11       /* UTF-16 chars, NUL included */

static const uint8_t uuid[16] = { 'R','u','n','b','o','w',' ','s','t','a','n','d','-','i','n','1' };
static int parentalCheck = 1, connected = 0;

static void ok(nnPluginResult *r) { r->isFail = 0; r->netErrorCode = 0; }
static int account(nnPluginResult *r, int slot)
{
	int found = slot == SLOT || slot == SLOT_CURRENT;
	r->isFail = !found;
	r->netErrorCode = found ? 0 : ERR_NO_ACCOUNT;
	return found;
}
static void text(nnPluginResult *r, char *buf, const char *s, int slot) { if (account(r, slot)) strcpy(buf, s); }

void AccountSystem_Initialize(nnPluginResult *r) { ok(r); }
void AccountSystem_Finalize(nnPluginResult *r) { ok(r); }
int AccountSystem_IsAccountSlotOccupied(int slot) { return slot == SLOT || slot == SLOT_CURRENT; }
int AccountSystem_GetNumberOfExistingAccounts(void) { return 1; }
int AccountSystem_GetCurrentAccountSlotNumber(void) { return SLOT; }
int AccountSystem_GetAccountSlotNumber(const uint8_t *id) { return memcmp(id, uuid, 16) == 0 ? SLOT : 0; }
int AccountSystem_IsNetworkAccount(int slot) { return AccountSystem_IsAccountSlotOccupied(slot); }

void AccountSystem_GetAccountMiiName(nnPluginResult *r, uint16_t *name, int slot)
{
	static const char mii[] = "Runner";
	if (!account(r, slot)) return;
	for (int i = 0; i < MII_NAME_SIZE; i++) name[i] = i < (int)sizeof mii ? (uint16_t)mii[i] : 0;
}
void AccountSystem_GetAccountCountry(nnPluginResult *r, char *c, int slot) { text(r, c, "US", slot); }
void AccountSystem_GetAccountId(nnPluginResult *r, char *id, int slot) { text(r, id, "RunbowRunner", slot); }
int AccountSystem_IsAccountOverAge(int age, int slot) { return AccountSystem_IsAccountSlotOccupied(slot) && age <= 18; }
int AccountSystem_GetAccountPrincipalId(nnPluginResult *r, int slot) { return account(r, slot) ? 0x10183001 : 0; }
int AccountSystem_GetAccountResidenceAddressId(nnPluginResult *r, int slot) { return account(r, slot) ? 1 : 0; }
void AccountSystem_GetAccountUuId(nnPluginResult *r, uint8_t *id, int slot) { if (account(r, slot)) memcpy(id, uuid, 16); }
void AccountSystem_GetAccountTimeZone(nnPluginResult *r, char *tz, int slot) { text(r, tz, "UTC", slot); }
int AccountSystem_GetAccountUtcOffsetInHours(nnPluginResult *r, int slot) { account(r, slot); return 0; }

void AccountSystem_GetIndependentServerToken(nnPluginResult *r, char *token, const char *clientId, int reuseSeconds)
{
	ok(r);
	strcpy(token, "independent-server-token-runner");
}
void AccountSystem_GetEcommerceServiceToken(nnPluginResult *r, char *token)
{
	r->isFail = 1; r->netErrorCode = ERR_NO_ACCOUNT; token[0] = 0; /* no shop */
}
void AccountSystem_CancelServerCalls(nnPluginResult *r) { ok(r); }
void AccountSystem_GenerateUuid(nnPluginResult *r, uint8_t *id) { ok(r); memcpy(id, uuid, 16); id[15] = '2'; }
int AccountSystem_IsParentalControlCheckEnabled(void) { return parentalCheck; }
void AccountSystem_EnableParentalControlCheck(int enabled) { parentalCheck = enabled != 0; }
int SCI_GetParentalAccountNetCommunicationOnGame(int slot, int32_t *gotValue)
{
	*gotValue = AccountSystem_IsAccountSlotOccupied(slot);
	return *gotValue;
}
uint8_t AccountSystem_GetFriendPresenceLanguageCode(uint32_t *err) { *err = 0; return 1; }
int AccountSystem_AddRecentPlayRecords(int n, const uint8_t *myName, const uint8_t *names, const uint8_t *langs, const uint32_t *pids, uint32_t *err)
{
	*err = 0; return 1;
}

void AutoConnect_Initialize(nnPluginResult *r) { ok(r); }
void AutoConnect_Finalize(void) { connected = 0; }
void AutoConnect_Connect(nnPluginResult *r) { ok(r); connected = 1; }
void AutoConnect_ConnectAsync(nnPluginResult *r) { ok(r); connected = 1; }
void AutoConnect_Close(nnPluginResult *r) { ok(r); connected = 0; }
/* -1 fail, 0 connected (close: done), 1 in progress */
int AutoConnect_GetConnectStatus(nnPluginResult *r) { ok(r); return connected ? 0 : -1; }
int AutoConnect_GetCloseStatus(nnPluginResult *r) { ok(r); return 0; }
void AutoConnect_GetConnectResult(nnPluginResult *r, nnPluginResult *conn)
{
	ok(r); conn->isFail = !connected; conn->netErrorCode = connected ? 0 : ERR_NO_ACCOUNT;
}
int AutoConnect_IsApplicationConnected(nnPluginResult *r) { ok(r); return connected; }
int AutoConnect_GetLastErrorCode(void) { return 0; }
