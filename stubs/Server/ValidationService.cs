// Stand-in for the receipt validation host (inapps-validation.example).
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace StandIn
{
    /// <summary>
    /// A Google receipt ({"data":{orderId, productId, purchaseToken...}, "signature"}) is accepted
    /// when it names the item bought and its order was not validated before; an Apple payload when it
    /// was not validated before. The signature can't be checked here. Every answer carries the guid
    /// it was sent.
    /// </summary>
    public class ValidationService
    {
        public const string ErrInvalidReceipt = "invalid_receipt";
        public const string ErrDuplicate = "duplicate_record";

        // store:order -> guid of the purchase that validated it
        public Dictionary<string, string> Validated { get; } = new Dictionary<string, string>();

        public CommandReply Handle(CommandRequest req)
        {
            string guid = req.Str("guid");
            string itemId = req.Str("itemId");
            var value = new JsonObject { ["guid"] = guid, ["itemId"] = itemId };

            if (req.Command != "validate")
            {
                return CommandReply.Fail("unknown_command", value);
            }

            string store = req.Str("store");
            string receipt = req.Str("receipt");
            string order = null;
            if (string.IsNullOrEmpty(receipt))
            {
                return CommandReply.Fail(ErrInvalidReceipt, value);
            }
            switch (store)
            {
                case "google":
                    JsonObject data = null;
                    try
                    {
                        data = JsonNode.Parse(receipt)?["data"] as JsonObject;
                    }
                    catch (System.Text.Json.JsonException)
                    {
                    }
                    if (data == null || (string)data["productId"] != itemId)
                    {
                        return CommandReply.Fail(ErrInvalidReceipt, value);
                    }
                    order = (string)data["orderId"] ?? (string)data["purchaseToken"];
                    break;
                case "apple":
                    order = receipt;
                    break;
            }
            if (string.IsNullOrEmpty(order))
            {
                return CommandReply.Fail(ErrInvalidReceipt, value);
            }

            string key = store + ":" + order;
            if (Validated.TryGetValue(key, out string first) && first != guid)
            {
                return CommandReply.Fail(ErrDuplicate, value);
            }
            Validated[key] = guid;
            return CommandReply.Ok(value);
        }
    }
}
