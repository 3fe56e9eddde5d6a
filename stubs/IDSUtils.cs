// Stand-in for the SDK's identity service and its sign-in: the accounts are the users of the part
// catalog stand-in's Seed.xml, and a plain HTTP Basic module signs them in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using Altium.Sdk.DxpAppServer.PartCatalog;

namespace Altium.Sdk.DxpAppServer.Web
{
    public static class IDSUtils
    {
        public static IDSProvider CurrentProvider()
        {
            return new IDSProvider();
        }
    }

    public class IDSProvider
    {
        public IDSAccountInfo GetAccountInfo()
        {
            return new IDSAccountInfo { Users = PartCatalogServer.Seed.Users };
        }
    }

    public class IDSAccountInfo
    {
        public List<IDSUser> Users { get; set; }
    }

    public class IDSUser
    {
        [XmlAttribute] public string UserName { get; set; }
        [XmlAttribute] public string Password { get; set; }
        [XmlAttribute("Groups")] public string GroupNames { get; set; }

        [XmlIgnore]
        public IDSAssets Groups
        {
            get
            {
                var groups = new IDSAssets();
                foreach (var name in (GroupNames ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    groups.Add(new List<IDSProperty> { new IDSProperty { Name = "Name", Value = name } });
                return groups;
            }
        }
    }

    /// <summary>HTTP Basic sign-in: a seeded user name and password sets HttpContext.User, anything else gets 401.</summary>
    public class BasicAuthModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) =>
            {
                var context = application.Context;
                var header = context.Request.Headers["Authorization"] ?? string.Empty;
                var pair = header.StartsWith("Basic ")
                    ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2)
                    : new string[0];
                var user = pair.Length < 2 ? null : IDSUtils.CurrentProvider().GetAccountInfo().Users
                    .FirstOrDefault(u => u.UserName == pair[0] && u.Password == pair[1]);
                if (user == null)
                {
                    context.Response.StatusCode = 401;
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"CatalogManagement\"");
                    application.CompleteRequest();
                    return;
                }
                context.User = new GenericPrincipal(new GenericIdentity(user.UserName, "Basic"), null);
            };
        }

        public void Dispose()
        {
        }
    }
}
