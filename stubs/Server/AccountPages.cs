// Stand-in for the game server's account pages: log-in to a Facebook or e-mail account,
// registering the device's account as one, and the e-mail account's answer and password.
using System;

namespace Servers
{
    public partial class GameSide
    {
        // 500 answers both "no such id" to a log-in and "the id is taken" to a registration, as the
        // callers read it.
        public const int NotExistAccountFromID = 500, IdTaken = 500, IsExistAccountFromUUID = 503, WrongPassword = 504, InvalidInput = 202, FailedCertifyFacebook = 1039;

        // The account registered with this type (1 Facebook, 2 e-mail) and id, or null.
        Account AccountOfId(int type, string id)
        {
            foreach (Account a in Accounts.Values) if (a.account_type == type && a.account_id == id) return a;
            return null;
        }

        // The device takes over the account (XML as ajax_CreateNewUser): a new uuid, so that the
        // device that held it before is answered 502. Type 2 checks the password, or with Answer the
        // answer and then keeps Password as the new password; type 1 needs the sign-in token.
        Reply ajax_LoginAccount(Form q)
        {
            int type = q.Int("type", 0);
            Account a = AccountOfId(type, q["id"] ?? "");
            if (a == null) return AccountXml(null, NotExistAccountFromID);
            string password = q["Password"] ?? "";
            if (type == 1 && password == "") return AccountXml(null, FailedCertifyFacebook);
            if (type == 2)
            {
                bool right = string.IsNullOrEmpty(q["Answer"]) ? a.password == password : a.answer == q["Answer"] && password != "";
                if (!right) return AccountXml(null, WrongPassword);
                a.password = password;
            }
            Accounts.Remove(a.uuid);
            a.uuid = Guid.NewGuid().ToString("N");
            Accounts[a.uuid] = a;
            return AccountXml(a, 0);
        }

        // Registers the device's guest account as the Facebook (type 1, Password the token) or e-mail
        // (type 2) account id: 0 done, 500 the id is taken, 503 the account has one already.
        Reply ajax_RegistAccount(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            int type = q.Int("type", 0);
            string id = q["id"] ?? "", password = q["Password"] ?? "";
            if ((type != 1 && type != 2) || id == "" || password == "" || (type == 2 && string.IsNullOrEmpty(q["Answer"]))) return Result(InvalidInput);
            if (AccountOfId(type, id) != null) return Result(IdTaken);
            if (a.account_type != 0) return Result(IsExistAccountFromUUID);
            a.account_type = type;
            a.account_id = id;
            if (type == 2)
            {
                a.password = password;
                a.question = q["Question"] ?? "";
                a.answer = q["Answer"];
            }
            return Result(0);
        }

        Reply ajax_IsItCorrectAnswer(Form q)
        {
            Account a = AccountOfId(q.Int("type", 0), q["id"] ?? "");
            return Reply.Json(new { is_success = a != null && a.answer == q["Answer"] });
        }

        // The new password of the e-mail account that this device holds.
        Reply ajax_ChangePassword(Form q)
        {
            Account a = AccountOfId(q.Int("type", 0), q["id"] ?? "");
            bool done = a != null && a.uuid == q["uuid"] && !string.IsNullOrEmpty(q["Password"]);
            if (done) a.password = q["Password"];
            return Reply.Json(new { is_success = done });
        }
    }
}
