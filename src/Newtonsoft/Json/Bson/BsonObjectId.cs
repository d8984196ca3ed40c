/*
 * Holds a BSON ObjectId's raw bytes; the constructor rejects null and any array that is not
 * exactly 12 bytes long.
 */
using System;

using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Bson
{
    public class BsonObjectId
    {
        public byte[] Value { get; private set; }

        public BsonObjectId(byte[] value)
        {
            ValidationUtils.ArgumentNotNull(value, "value");

            if (value.Length != 12)
                throw new Exception("An ObjectId must be 12 bytes");

            Value = value;
        }
    }
}
