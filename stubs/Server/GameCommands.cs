// Stand-in for the game's servers: the game commands that RalvaliaGateway sends (PostDataJSON bodies, ReplyJSON
// answers), with the users kept in a file in STANDIN_DATA.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class StandinServer
{
    JsonNode Game(JsonObject request)
    {
        string type = (string)request["type"];
        if (type == "add_new_user") return NewUser(null, null);
        var user = users.FirstOrDefault(u => (string)u["user_id"] == (string)request["user_id"]);
        // The device remembers a user that an earlier run of this stand-in made: it is taken in again.
        if (user is null && int.TryParse((string)request["user_id"], out var known) && known > 0)
        {
            NewUser((string)request["user_id"], (string)request["token"]);
            user = users[users.Count - 1];
        }
        if (user is null) return Status("error", "unknown user");
        switch (type)
        {
            case "chat":
                if (user["said"] is null) user["said"] = new JsonArray();
                user["said"].AsArray().Add((string)request["input"]);
                return Reply(user, (string)request["input"]);
            case "run_scenario":
                var script = talk["scenarios"][(string)request["scenario_name"]];
                if (script is null) return Status("error", "unknown scenario");
                return new JsonObject { ["status"] = "ok", ["result"] = new JsonArray(script.AsArray().Select(l => (JsonNode)Fill((string)l, user, string.Empty)).ToArray()) };
            case "get_note":
                // Today's page: the diary text and what the player said to her.
                var learned = ((JsonArray)user["said"] ?? new JsonArray()).Select(t => (JsonNode)new JsonObject { ["utter"] = (string)t }).ToArray();
                return new JsonObject
                {
                    ["date"] = DateTime.Now.ToString("yyyy-MM-dd"), ["main_text"] = Fill((string)talk["diary"], user, string.Empty),
                    ["learned_texts"] = new JsonArray(learned),
                };
            case "get_user_token":
                user["tmp_token"] = Guid.NewGuid().ToString("N").Substring(0, 8);
                return new JsonObject { ["status"] = "ok", ["tmp_token"] = (string)user["tmp_token"] };
            case "load_user_data":
                return UserData(users.FirstOrDefault(u => u != user && (string)u["tmp_token"] == (string)request["tmp_token"]));
            case "load_user_data_from_old_app_token":
                return UserData(users.FirstOrDefault(u => (string)u["old_app_token"] == (string)request["tmp_token"]));
            case "set_new_user_token":
                user["token"] = "token-" + Guid.NewGuid().ToString("N");
                return new JsonObject { ["status"] = "ok", ["token"] = (string)user["token"] };
            case "free":
                var lines = talk["free"].AsArray();
                int count = (int?)user["free_count"] ?? 0;
                user["free_count"] = count + 1;
                return new JsonObject { ["status"] = "ok", ["result"] = Fill((string)lines[count % lines.Count], user, string.Empty) };
            case "game_param":
                user["state"] = (string)request["state"];
                // The start of a session brings the questions that others left for this user, not yet answered.
                var answered = ((JsonArray)user["answered"] ?? new JsonArray()).Select(a => (string)a).ToList();
                var open = talk["questions"].AsArray().Where(q => !answered.Contains((string)q["question_id"])).Select(q => q.DeepClone()).ToArray();
                var param = Coins(user);
                param["questions"] = new JsonArray(open);
                param["answers"] = new JsonArray();
                return param;
            case "add_answer":
                if (user["answered"] is null) user["answered"] = new JsonArray();
                user["answered"].AsArray().Add((string)request["question_id"]);
                if (user["answers"] is null) user["answers"] = new JsonObject();
                user["answers"][(string)request["question_id"]] = (string)request["answer"];
                return Status("ok", (string)request["question_id"]);
            case "set_max_hp":
                // A larger max HP is bought with diamonds, as the game's HPManager prices it.
                if (!Pay(user, (int)catalogue["max_hp_price"])) return Status("error", "ダイアモンドが足りません。");
                user["max_hp"] = int.Parse((string)request["max_hp"]);
                return Coins(user);
            case "change_state":
                user["state"] = (string)request["state"];
                return Status("ok", (string)request["state"]);
            case "set_level":
                user["level"] = int.Parse((string)request["level"]);
                return Status("ok", (string)request["level"]);
            case "set_tp":
                user["tp"] = int.Parse((string)request["tp"]);
                return Status("ok", (string)request["tp"]);
            case "have_food":
                user["food"] = ((int?)user["food"] ?? 0) + 1;
                return Status("ok", user["food"].ToString());
            case "get_user_acquired_item":
                return AcquiredItems(user);
            case "incorrect_item":
            case "incorrect_skill":
                if (user["reports"] is null) user["reports"] = new JsonArray();
                user["reports"].AsArray().Add(type + " " + request[type + "_log"]);
                return Status("ok", type);
            case "get_notification":
            case "get_personal_notification":
                return Notices(user, type == "get_notification" ? "notification" : "personal", (string)request["last_id"]);
            case "get_personality":
                var rows = new JsonArray(new JsonObject { ["text"] = "名前 : " + (string)user["name"], ["scenario"] = "name" });
                foreach (var row in talk["personality"].AsArray()) rows.Add(row.DeepClone());
                return rows;
            case "add_skill":
                if (!Pay(user, (int)catalogue["skill_price"])) return Status("error", "ダイアモンドが足りません。");
                user["skills"].AsArray().Add((string)request["skill_name"]);
                var added = Coins(user);
                added["skill_name"] = (string)request["skill_name"];
                return added;
            case "draw_item":
                return Draw(user, (string)request["draw_type"]);
            case "sell_item":
                var owned = user["items"].AsObject();
                string sold = (string)request["item_id"];
                if (owned[sold] is null || (int)owned[sold] == 0) return Status("error", "not owned");
                owned[sold] = (int)owned[sold] - 1;
                return Status("ok", sold);
            case "check_token":
                return Status((string)request["token"] == (string)user["token"] ? "ok" : "error", "token");
            case "verify_iap":
                return Verify(user, (string)request["receipt"]);
            case "set_user_set_item":
                user["look"] = new JsonObject
                {
                    ["skin_id"] = (string)request["skin_id"], ["head_item_id"] = (string)request["head_item_id"],
                    ["body_item_id"] = (string)request["body_item_id"], ["age"] = (string)request["age"],
                };
                return Status("ok", "look");
            case "increase_coin":
            case "decrease_coin":
                string purse = (string)request["coin_type"] == "free" ? "free_coin" : "coin";
                int change = int.Parse((string)request["coin"]) * (type == "increase_coin" ? 1 : -1);
                if ((int)user[purse] + change < 0) return Status("error", "not enough coins");
                user[purse] = (int)user[purse] + change;
                return Coins(user);
            default:
                throw new InvalidOperationException("unknown command " + type);
        }
    }

    /// <summary>A new user, with a new id and token unless given (request "add_new_user").</summary>
    JsonNode NewUser(string id, string token)
    {
        id ??= (users.Max(u => int.Parse((string)u["user_id"])) + 1).ToString();
        var user = new JsonObject
        {
            ["user_id"] = id, ["name"] = "名無し", ["token"] = token ?? "token-" + Guid.NewGuid().ToString("N"),
            ["level"] = 5, ["max_hp"] = 100, ["coin"] = 0, ["free_coin"] = 0, ["items"] = new JsonObject(), ["skills"] = new JsonArray(),
        };
        users.Add(user);
        return new JsonObject { ["status"] = "ok", ["result"] = id, ["token"] = (string)user["token"] };
    }

    /// <summary>The reply to an utterance: the first rule whose word it holds, else the default, with its choices.</summary>
    JsonNode Reply(JsonObject user, string input)
    {
        var rule = talk["rules"].AsArray().FirstOrDefault(r => r["words"].AsArray().Any(w => input.Contains((string)w)));
        var reply = new JsonObject { ["status"] = "ok", ["result"] = Fill((string)(rule?["reply"] ?? talk["default"]), user, input) };
        if (rule?["choices"] is JsonNode choices) reply["choices"] = choices.DeepClone();
        if (rule?["news_link"] is JsonNode news) reply["news_link"] = news.DeepClone();
        return reply;
    }

    static string Fill(string text, JsonObject user, string input)
    {
        return text.Replace("{input}", input).Replace("{name}", (string)user["name"]);
    }

    /// <summary>The notices of that list newer than last_id, newest first (the game takes the last of the list first).</summary>
    JsonNode Notices(JsonObject user, string list, string lastId)
    {
        int last = int.TryParse(lastId, out var n) ? n : 0;
        var newer = notices[list].AsArray().Where(i => int.Parse((string)i["id"]) > last).OrderByDescending(i => int.Parse((string)i["id"])).Select(i =>
        {
            var notice = i.DeepClone().AsObject();
            notice["content"] = Fill((string)notice["content"], user, string.Empty);
            return (JsonNode)notice;
        });
        return new JsonObject { ["notification"] = new JsonArray(newer.ToArray()) };
    }

    readonly Random random = new Random();

    /// <summary>
    /// A draw of that type: its price is taken, and an item of one of its ranks, picked at random from the catalogue,
    /// is the user's.
    /// </summary>
    JsonNode Draw(JsonObject user, string drawType)
    {
        var draw = catalogue["draws"][drawType] ?? throw new InvalidOperationException("unknown draw type " + drawType);
        if (!Pay(user, (int)draw["price"])) return Status("error", "ダイアモンドが足りません。");
        var ranks = draw["ranks"].AsArray().Select(r => (string)r).ToList();
        var pool = Items().Where(i => ranks.Contains((string)i["rank"])).ToList();
        var item = pool[random.Next(pool.Count)];
        var owned = user["items"].AsObject();
        string id = (string)item["item_id"];
        owned[id] = ((int?)owned[id] ?? 0) + 1;
        var reply = Coins(user);
        foreach (var key in new[] { "item_id", "type", "name", "rank" }) reply[key] = (string)item[key];
        return reply;
    }

    /// <summary>
    /// Set only by a test's own call: the next receipt passes the store's verification. The store is not here, so
    /// every other receipt is refused.
    /// </summary>
    internal bool ApproveNextReceipt;

    /// <summary>A store receipt: its transaction is taken once, and the pack's paid and free coins are the user's.</summary>
    JsonNode Verify(JsonObject user, string receipt)
    {
        if (!ApproveNextReceipt) return Status("error", "レシートを確認できませんでした。");
        ApproveNextReceipt = false;
        var data = JsonNode.Parse(receipt).AsObject();
        string transaction = (string)data["TransactionID"], product = (string)data["ProductID"];
        if (user["transactions"] is null) user["transactions"] = new JsonArray();
        var done = user["transactions"].AsArray();
        if (transaction is null || done.Any(t => (string)t == transaction)) return Status("error", "receipt already used");
        var pack = catalogue["packs"].AsObject().FirstOrDefault(p => product.EndsWith(p.Key)).Value
            ?? throw new InvalidOperationException("unknown product " + product);
        done.Add(transaction);
        user["coin"] = (int)user["coin"] + (int)pack[0];
        user["free_coin"] = (int)user["free_coin"] + (int)pack[1];
        var reply = Coins(user);
        reply["transaction_id"] = transaction;
        return reply;
    }

    /// <summary>Takes the price from the user's coins, paid coins first; false, and nothing taken, if they are fewer.</summary>
    static bool Pay(JsonObject user, int price)
    {
        int paid = (int)user["coin"], free = (int)user["free_coin"];
        if (paid + free < price) return false;
        int fromPaid = Math.Min(paid, price);
        user["coin"] = paid - fromPaid;
        user["free_coin"] = free - (price - fromPaid);
        return true;
    }

    /// <summary>The user's paid and free coins after a change.</summary>
    static JsonObject Coins(JsonObject user)
    {
        return new JsonObject { ["status"] = "ok", ["coin"] = user["coin"].ToString(), ["free_coin"] = user["free_coin"].ToString() };
    }

    static JsonObject Status(string status, string message)
    {
        return new JsonObject { ["status"] = status, ["message"] = message };
    }
}
