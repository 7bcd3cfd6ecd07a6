// Stand-in for the PlayFab client SDK: an in-process account store kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class GetAccountInfoRequest
    {
    }

    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public string Username;
        public UserTitleInfo TitleInfo;
        public UserFacebookInfo FacebookInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class UserFacebookInfo
    {
        public string FacebookId;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class AddUsernamePasswordRequest
    {
        public string Username;
        public string Email;
        public string Password;
    }

    public class AddUsernamePasswordResult
    {
    }

    public class LinkFacebookAccountRequest
    {
        public string AccessToken;
    }

    public class LinkFacebookAccountResult
    {
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class ExecuteCloudScriptResult
    {
        public string FunctionName;
        public object FunctionResult;
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class ItemInstance
    {
        public string ItemClass;
        public string ItemId;
    }
}

namespace PlayFab
{
    public class PlayFabError
    {
        public int HttpCode;
        public string ErrorMessage;
    }

    // One account of the store file.
    internal class PlayFabAccount
    {
        public string PlayFabId;
        public string CustomId;
        public string DisplayName;
        public string Username;
        public string Email;
        public string Password;
        public string FacebookId;
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
    }

    public static class PlayFabClientAPI
    {
        // Stand-in only: every request fails while set.
        public static bool Offline;
        // Stand-in only: every ExecuteCloudScript call, in order.
        public static readonly List<ExecuteCloudScriptRequest> CloudScriptCalls = new List<ExecuteCloudScriptRequest>();

        private static string _playFabId;

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        private class Refused : Exception
        {
            public Refused(string message) : base(message)
            {
            }
        }

        private static string StorePath => Path.Combine(Application.persistentDataPath, "playfab-accounts.json");

        private static List<PlayFabAccount> Load()
        {
            return File.Exists(StorePath) ? JsonSerializer.Deserialize<List<PlayFabAccount>>(File.ReadAllText(StorePath), Json) : new List<PlayFabAccount>();
        }

        private static void Save(List<PlayFabAccount> store)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllText(StorePath, JsonSerializer.Serialize(store, Json));
        }

        private static void Change(string playFabId, Action<PlayFabAccount> change)
        {
            List<PlayFabAccount> store = Load();
            change(store.Find(a => a.PlayFabId == playFabId) ?? throw new ArgumentException("No PlayFab account " + playFabId));
            Save(store);
        }

        // The server answers on a later frame; work runs there against the store and the signed-in account.
        private static void Request<T>(bool needsLogin, Func<List<PlayFabAccount>, PlayFabAccount, T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Calls that need a login still run here and report a 401 through errorCallback on a
            // later frame, while the real SDK throws at once when no player is logged in.
            Engine.Later(() =>
            {
                PlayFabError error = null;
                T result = default;
                if (Offline)
                {
                    error = new PlayFabError { HttpCode = 503, ErrorMessage = "Could not reach the PlayFab server" };
                }
                else
                {
                    List<PlayFabAccount> store = Load();
                    PlayFabAccount account = _playFabId == null ? null : store.Find(a => a.PlayFabId == _playFabId);
                    try
                    {
                        if (needsLogin && account == null)
                        {
                            throw new Refused("Must be logged in to call this method");
                        }
                        result = work(store, account);
                        Save(store);
                    }
                    catch (Refused e)
                    {
                        error = new PlayFabError { HttpCode = account == null && needsLogin ? 401 : 400, ErrorMessage = e.Message };
                    }
                }
                if (error != null)
                {
                    errorCallback?.Invoke(error);
                }
                else
                {
                    resultCallback?.Invoke(result);
                }
            });
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // No title id is needed here, while the real SDK refuses to send any request before
            // one is set.
            Request(false, (store, _) =>
            {
                PlayFabAccount account = store.Find(a => a.CustomId == request.CustomId);
                bool created = account == null;
                if (created)
                {
                    if (!request.CreateAccount)
                    {
                        throw new Refused("User not found");
                    }
                    account = new PlayFabAccount { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), CustomId = request.CustomId };
                    store.Add(account);
                }
                _playFabId = account.PlayFabId;
                return new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created };
            }, resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Request(true, (store, account) => new GetAccountInfoResult
            {
                AccountInfo = new UserAccountInfo
                {
                    PlayFabId = account.PlayFabId,
                    Username = account.Username,
                    TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName },
                    FacebookInfo = account.FacebookId == null ? null : new UserFacebookInfo { FacebookId = account.FacebookId }
                }
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Request(true, (store, account) =>
            {
                // Any name is accepted here, even one another account already uses, while the real
                // service checks its length and refuses names already in use in the title.
                account.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName };
            }, resultCallback, errorCallback);
        }

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Request(true, (store, account) =>
            {
                // The real service also checks the format and length of the username, email and
                // password, while this stub checks only for duplicates.
                if (account.Username != null)
                {
                    throw new Refused("This account already has a username and password");
                }
                if (store.Exists(a => string.Equals(a.Username, request.Username, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new Refused("Username not available");
                }
                if (store.Exists(a => string.Equals(a.Email, request.Email, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new Refused("Email address not available");
                }
                account.Username = request.Username;
                account.Email = request.Email;
                account.Password = request.Password;
                return new AddUsernamePasswordResult();
            }, resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Request(true, (store, account) =>
            {
                if (string.IsNullOrEmpty(request.AccessToken))
                {
                    throw new Refused("Invalid Facebook access token");
                }
                if (store.Exists(a => a != account && a.FacebookId == request.AccessToken))
                {
                    throw new Refused("This Facebook account is already linked to another player");
                }
                // The access token itself is stored as the Facebook id here, while the real
                // service checks the token with Facebook and links the Facebook user id.
                account.FacebookId = request.AccessToken;
                return new LinkFacebookAccountResult();
            }, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            CloudScriptCalls.Add(request);
            Request(true, (store, account) =>
            {
                // The title's synchronizeCoins script keeps the coins sent; other scripts are only recorded.
                if (request.FunctionName == "synchronizeCoins")
                    account.VirtualCurrency["CN"] = (int)request.FunctionParameter.GetType().GetProperty("someValue").GetValue(request.FunctionParameter);
                // FunctionResult stays null here, while the real service returns whatever the
                // script returned.
                return new ExecuteCloudScriptResult { FunctionName = request.FunctionName };
            }, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Request(true, (store, account) =>
            {
                Dictionary<string, int> currency = new Dictionary<string, int>(account.VirtualCurrency);
                currency.TryAdd("CN", 0);
                return new GetUserInventoryResult { Inventory = new List<ItemInstance>(account.Inventory), VirtualCurrency = currency };
            }, resultCallback, errorCallback);
        }

        // Stand-in only: the server sets an account's virtual currency.
        public static void SetVirtualCurrency(string playFabId, string code, int amount)
        {
            Change(playFabId, a => a.VirtualCurrency[code] = amount);
        }

        // Stand-in only: the server grants an account an item.
        public static void AddInventoryItem(string playFabId, string itemClass)
        {
            Change(playFabId, a => a.Inventory.Add(new ItemInstance { ItemClass = itemClass, ItemId = itemClass }));
        }
    }
}
