// Stand-in for the maker's TELTATRO.Identity.Client.Admin package and the identity server behind it
// (Keycloak): the admin interfaces and models that the library calls, and one in-memory identity
// service that keeps users, passwords, roles and their contents, tenants and memberships, and refuses
// what the server would.
using Microsoft.Extensions.Logging;
using TELTATRO.Identity.Client.Admin.Model;

namespace TELTATRO.Identity.Client.Admin.Model
{
    public class UserRecord
    {
        public string ID { get; set; } = "";
        public string UserName { get; set; } = "";
        public string Email { get; set; } = "";
        public string? PhoneNumber { get; set; }
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public bool Enabled { get; set; }
        public bool IsLocked { get; set; }
    }

    public class UserDetail : UserRecord
    {
        public bool EmailVerified { get; set; }
        public Dictionary<string, List<string>>? Attributes { get; set; }
    }

    public class UserProfileUpdate
    {
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Email { get; set; }
        public string? PhoneNumber { get; set; }
        public Dictionary<string, string?>? Attributes { get; set; }
    }

    public class IdentityRole
    {
        public string? ID { get; set; }
        public string? Name { get; set; }
        public bool Composite { get; set; }
    }
}

namespace TELTATRO.Identity.Client.Admin
{
    public interface IIdentityUserCommands
    {
        Task<(bool Success, UserRecord? NewUser)> AddUser(UserRecord user);
        Task<IReadOnlyList<string>> ChangePassword(string userID, string? password);
        Task DeleteUser(string userID);
        Task<(bool Success, string Error)> AddUserRole(string userID, string roleName);
        Task<(bool Success, string Error)> AddUserToTenant(string userID, string? tenantCode);
        Task UpdateUser(UserRecord user);
        Task SetEmail(string userID, string? email);
        Task UpdateUserProfile(string userID, UserProfileUpdate update);
    }

    public interface IIdentityUserQueries
    {
        Task<List<UserRecord>> GetUserListForTenant(string tenantCode);
        Task<UserDetail> GetUser(string userID);
    }

    public interface IIdentityTenantCommands
    {
        Task RegisterTenant(string tenantCode, string? parentTenantCode);
        Task UnregisterTenant(string tenantCode);
    }

    public interface IIdentityRoleQueries
    {
        Task<IdentityRole[]> GetRoles();
    }

    public interface IIdentityCompositeRoleQueries : IIdentityRoleQueries
    {
        Task<IDictionary<string, IdentityRole[]>> GetCompositeRoleContents(string[] roleIDs);
    }

    /// <summary>The identity server's users, roles and tenants, kept in memory.</summary>
    public class InMemoryIdentityService(ILogger<InMemoryIdentityService> logger)
        : IIdentityUserCommands, IIdentityUserQueries, IIdentityTenantCommands, IIdentityCompositeRoleQueries
    {
        private readonly object _lock = new();
        private readonly Dictionary<string, UserDetail> _users = [];
        private readonly Dictionary<string, string> _passwords = [];
        private readonly Dictionary<string, HashSet<string>> _userRoles = [];
        private readonly List<IdentityRole> _roles = [];
        private readonly Dictionary<string, List<string>> _roleContents = [];
        private readonly Dictionary<string, string?> _tenants = [];
        private readonly Dictionary<string, HashSet<string>> _tenantUsers = [];

        public IdentityRole AddRole(string name, params string[] containedRoleNames)
        {
            lock (_lock)
            {
                var role = new IdentityRole { ID = Guid.NewGuid().ToString(), Name = name, Composite = containedRoleNames.Length > 0 };
                _roles.Add(role);
                _roleContents[role.ID] = containedRoleNames.Select(n => RoleByName(n).ID!).ToList();
                return role;
            }
        }

        public string? FindUserID(string userName) { lock (_lock) return _users.Values.FirstOrDefault(u => u.UserName == userName)?.ID; }

        public string? PasswordOf(string userID) { lock (_lock) return _passwords.GetValueOrDefault(userID); }

        public IReadOnlyCollection<string> RolesOf(string userID) { lock (_lock) return _userRoles.GetValueOrDefault(userID)?.ToList() ?? []; }

        public IReadOnlyList<string> UsersOf(string tenantCode) { lock (_lock) return _tenantUsers.GetValueOrDefault(tenantCode)?.Select(id => _users[id].UserName).Order().ToList() ?? []; }

        public void RemoveUserFromTenant(string userID, string tenantCode)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: remove user {ID} from tenant {Tenant}", userID, tenantCode);
                _tenantUsers.GetValueOrDefault(tenantCode)?.Remove(userID);
            }
        }

        public bool IsRegistered(string tenantCode) { lock (_lock) return _tenants.ContainsKey(tenantCode); }

        private IdentityRole RoleByName(string name) =>
            _roles.FirstOrDefault(r => r.Name == name) ?? throw new InvalidOperationException($"No role named {name}.");

        private UserDetail UserByID(string userID) =>
            _users.GetValueOrDefault(userID) ?? throw new InvalidOperationException($"No user with the ID {userID}.");

        private static UserRecord Copy(UserRecord u) => new()
        {
            ID = u.ID, UserName = u.UserName, Email = u.Email, PhoneNumber = u.PhoneNumber,
            FirstName = u.FirstName, LastName = u.LastName, Enabled = u.Enabled, IsLocked = u.IsLocked
        };

        public Task<(bool Success, UserRecord? NewUser)> AddUser(UserRecord user)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: add user {UserName} ({Email})", user.UserName, user.Email);
                if (string.IsNullOrWhiteSpace(user.UserName) ||
                    _users.Values.Any(u => u.UserName.Equals(user.UserName, StringComparison.OrdinalIgnoreCase)))
                {
                    logger.LogWarning("Identity: refused user {UserName}: blank or already taken", user.UserName);
                    return Task.FromResult<(bool, UserRecord?)>((false, null));
                }
                var created = new UserDetail
                {
                    ID = Guid.NewGuid().ToString(), UserName = user.UserName, Email = user.Email ?? "", PhoneNumber = user.PhoneNumber,
                    FirstName = user.FirstName ?? "", LastName = user.LastName ?? "", Enabled = user.Enabled, Attributes = []
                };
                _users[created.ID] = created;
                logger.LogInformation("Identity: created user {UserName} with ID {ID}", created.UserName, created.ID);
                return Task.FromResult<(bool, UserRecord?)>((true, Copy(created)));
            }
        }

        public Task<IReadOnlyList<string>> ChangePassword(string userID, string? password)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: change password of {ID}", userID);
                var user = UserByID(userID);
                var errors = new List<string>();
                if (string.IsNullOrEmpty(password)) errors.Add("The password may not be empty.");
                else if (password.Equals(user.UserName, StringComparison.OrdinalIgnoreCase)) errors.Add("Invalid password: must not be equal to the username.");
                if (errors.Count == 0)
                {
                    _passwords[userID] = password!;
                    logger.LogInformation("Identity: password of {UserName} changed", user.UserName);
                }
                else logger.LogWarning("Identity: password of {UserName} refused: {Errors}", user.UserName, string.Join("; ", errors));
                return Task.FromResult<IReadOnlyList<string>>(errors);
            }
        }

        public Task DeleteUser(string userID)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: delete user {ID}", userID);
                UserByID(userID);
                _users.Remove(userID);
                _passwords.Remove(userID);
                _userRoles.Remove(userID);
                foreach (var members in _tenantUsers.Values) members.Remove(userID);
                return Task.CompletedTask;
            }
        }

        public Task<(bool Success, string Error)> AddUserRole(string userID, string roleName)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: add role {Role} to {ID}", roleName, userID);
                if (!_users.ContainsKey(userID)) return Task.FromResult((false, $"No user with the ID {userID}."));
                var role = _roles.FirstOrDefault(r => r.Name == roleName || r.ID == roleName);
                if (role == null) return Task.FromResult((false, $"No role {roleName}."));
                if (!_userRoles.TryGetValue(userID, out var roles)) _userRoles[userID] = roles = [];
                roles.Add(role.Name!);
                return Task.FromResult((true, ""));
            }
        }

        public Task<(bool Success, string Error)> AddUserToTenant(string userID, string? tenantCode)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: add user {ID} to tenant {Tenant}", userID, tenantCode);
                if (!_users.ContainsKey(userID)) return Task.FromResult((false, $"No user with the ID {userID}."));
                if (tenantCode == null || !_tenants.ContainsKey(tenantCode))
                    return Task.FromResult((false, $"The tenant {tenantCode} is not registered."));
                _tenantUsers[tenantCode].Add(userID);
                return Task.FromResult((true, ""));
            }
        }

        public Task UpdateUser(UserRecord user)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: update user {ID}: {First} {Last}", user.ID, user.FirstName, user.LastName);
                var stored = UserByID(user.ID);
                stored.FirstName = user.FirstName;
                stored.LastName = user.LastName;
                stored.PhoneNumber = user.PhoneNumber;
                stored.Enabled = user.Enabled;
                return Task.CompletedTask;
            }
        }

        public Task SetEmail(string userID, string? email)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: set email of {ID} to {Email}", userID, email);
                var stored = UserByID(userID);
                stored.Email = email ?? "";
                stored.EmailVerified = false;
                return Task.CompletedTask;
            }
        }

        public Task UpdateUserProfile(string userID, UserProfileUpdate update)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: update profile of {ID}: {First} {Last}, {Email}, {Phone}, attributes {Attributes}",
                    userID, update.FirstName, update.LastName, update.Email, update.PhoneNumber,
                    update.Attributes == null ? "unchanged" : string.Join(", ", update.Attributes.Select(a => $"{a.Key}={a.Value ?? "(removed)"}")));
                var stored = UserByID(userID);
                stored.FirstName = update.FirstName ?? "";
                stored.LastName = update.LastName ?? "";
                stored.Email = update.Email ?? "";
                stored.PhoneNumber = update.PhoneNumber;
                foreach (var (key, value) in update.Attributes ?? [])
                {
                    if (value == null) stored.Attributes!.Remove(key);
                    else stored.Attributes![key] = [value];
                }
                return Task.CompletedTask;
            }
        }

        public Task<List<UserRecord>> GetUserListForTenant(string tenantCode)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: users of tenant {Tenant}", tenantCode);
                if (!_tenantUsers.TryGetValue(tenantCode, out var members))
                    throw new InvalidOperationException($"The tenant {tenantCode} is not registered.");
                return Task.FromResult(members.Select(id => Copy(_users[id])).OrderBy(u => u.UserName).ToList());
            }
        }

        public Task<UserDetail> GetUser(string userID)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: get user {ID}", userID);
                var u = UserByID(userID);
                return Task.FromResult(new UserDetail
                {
                    ID = u.ID, UserName = u.UserName, Email = u.Email, PhoneNumber = u.PhoneNumber, FirstName = u.FirstName,
                    LastName = u.LastName, Enabled = u.Enabled, IsLocked = u.IsLocked, EmailVerified = u.EmailVerified,
                    Attributes = u.Attributes!.ToDictionary(a => a.Key, a => a.Value.ToList())
                });
            }
        }

        public Task RegisterTenant(string tenantCode, string? parentTenantCode)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: register tenant {Tenant} under {Parent}", tenantCode, parentTenantCode ?? "(none)");
                if (_tenants.ContainsKey(tenantCode)) throw new InvalidOperationException($"The tenant {tenantCode} is already registered.");
                if (parentTenantCode != null && !_tenants.ContainsKey(parentTenantCode))
                    throw new InvalidOperationException($"The parent tenant {parentTenantCode} is not registered.");
                _tenants[tenantCode] = parentTenantCode;
                _tenantUsers[tenantCode] = [];
                return Task.CompletedTask;
            }
        }

        public Task UnregisterTenant(string tenantCode)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: unregister tenant {Tenant}", tenantCode);
                if (!_tenants.Remove(tenantCode)) throw new InvalidOperationException($"The tenant {tenantCode} is not registered.");
                _tenantUsers.Remove(tenantCode);
                return Task.CompletedTask;
            }
        }

        public Task<IdentityRole[]> GetRoles()
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: list roles");
                return Task.FromResult(_roles.Select(r => new IdentityRole { ID = r.ID, Name = r.Name, Composite = r.Composite }).ToArray());
            }
        }

        public Task<IDictionary<string, IdentityRole[]>> GetCompositeRoleContents(string[] roleIDs)
        {
            lock (_lock)
            {
                logger.LogInformation("Identity: contents of roles {IDs}", string.Join(", ", roleIDs));
                IDictionary<string, IdentityRole[]> contents = roleIDs
                    .Where(_roleContents.ContainsKey)
                    .ToDictionary(id => id, id => _roleContents[id].Select(c => _roles.First(r => r.ID == c))
                        .Select(r => new IdentityRole { ID = r.ID, Name = r.Name, Composite = r.Composite }).ToArray());
                return Task.FromResult(contents);
            }
        }
    }
}
