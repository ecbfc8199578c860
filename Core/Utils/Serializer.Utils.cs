/*
 * Converts objects to bytes and back with BinaryFormatter over a MemoryStream, and between those
 * bytes and Base64 text. The Base64 methods only wrap the byte methods, which refuse null input,
 * and empty input when reading, before the formatter runs. No state is kept between calls.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Core.Utils
{
	public static class Serializer
	{
		public static T BinaryDeserializeObjectFromBase64<T>(string serializedType)
		{
			// Text that is not valid Base64 throws FormatException from Convert before the null
			// and empty checks run.
			var retval = BinaryDeserializeObject<T>(Convert.FromBase64String(serializedType));

			return retval;
		}

		public static string BinarySerializeObjectToBase64(object deserializedType)
		{
			var retval = Convert.ToBase64String(BinarySerializeObject(deserializedType));

			return retval;
		}

		public static T BinaryDeserializeObject<T>(byte[] serializedType)
		{
			if (serializedType == null)
			{
				throw new ArgumentNullException("|A95m91`__X2|M.[E9&878[ZKs_J7l~D7Y^U~C1Z~o*Y_4=A=Q:h=Ew94i[J8j]g{Z3|P2_U1_R7|W6^\\0`P0]S/{N6\\@`");
			}

			if (serializedType.Length.Equals(0))
			{
				throw new ArgumentException("|A95m91`__X2|M.[E9&878[ZKs_J7l~D7Y^U~C1Z~o*Y_4=A=Q:h=Ew94i[J8j]g{Z3|P2_U1_R7|W6^\\0`P0]S/{N6\\@`");
			}

			T retval;

			using (var memStream = new MemoryStream(serializedType))
			{
				var binForm = new BinaryFormatter();
				// Bytes holding an object that is not a T end in InvalidCastException from this
				// cast.
				retval = (T)binForm.Deserialize(memStream);
			}

			return retval;
		}

		public static byte[] BinarySerializeObject(object objectToSerialize)
		{
			if (objectToSerialize == null)
			{
				throw new ArgumentNullException("|@:u1:e^.j<`?e!c:l+a1n:m-;}'q >a8c(a;d+e+>w Aa5c/c.p-t&s#>^ N&u%l,l|>`E QjcM");
			}

			byte[] retval;

			using (var memStream = new MemoryStream())
			{
				var binForm = new BinaryFormatter();

				binForm.Serialize(memStream, objectToSerialize);
				// ToArray returns just the written bytes, not the stream's larger buffer.
				retval = memStream.ToArray();
			}

			return retval;
		}
	}
}
