// Stand-in for Xamarin.Auth's AccountStore: keeps the accounts in a JSON file beside the program instead of the phone's key store.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        static readonly string FileName = Path.Combine(AppContext.BaseDirectory, "accounts.json");

        public static AccountStore Create() => new AccountStore();

        public List<Account> FindAccountsForService(string serviceId) => Load().GetValueOrDefault(serviceId) ?? new List<Account>();

        public void Save(Account account, string serviceId) => Change(serviceId, accounts =>
        {
            accounts.RemoveAll(stored => stored.Username == account.Username);
            accounts.Add(account);
        });

        public void Delete(Account account, string serviceId) => Change(serviceId, accounts => accounts.RemoveAll(stored => stored.Username == account.Username));

        static Dictionary<string, List<Account>> Load() => File.Exists(FileName)
            ? JsonConvert.DeserializeObject<Dictionary<string, List<Account>>>(File.ReadAllText(FileName))
            : new Dictionary<string, List<Account>>();

        static void Change(string serviceId, Action<List<Account>> change)
        {
            var services = Load();
            change(services[serviceId] = services.GetValueOrDefault(serviceId) ?? new List<Account>());
            File.WriteAllText(FileName, JsonConvert.SerializeObject(services));
        }
    }
}
