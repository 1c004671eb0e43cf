/*
 * Converts a subclass's data to a string and back: Serialize has the subclass write into a buffer,
 * scrambles it with the shared cryptor, Base64-encodes it and, if Version is above zero, adds a
 * "$" plus two-digit prefix. DeSerialize undoes these steps in reverse.
 */
using System;
using System.IO;

namespace Veltetor
{
	public abstract class SerializableObject
	{
		private const int STATIC_KEY = 87559;
		private bool isEmpty = true;

		//---序列化处理----
		protected SerializableObject() { }
		protected abstract void Serialize(IOutput output);
		protected abstract void DeSerialize(IInput input);

		private static LCGCryptor cryptor = new LCGCryptor (22, 6641, 19923);

		public static int GetDataVersion(string base64)
		{
			// For "$03AbC", the characters at indexes 1 and 2 give 3, while unprefixed text is
			// version 0.
			if (base64.StartsWith ("$")) {
				//我们在开头加了基础版本号，读取后将其截取
				var prefix = base64.Substring (1, 2);
				return int.Parse (prefix);
			} else {
				return 0;
			}
		}

		public bool IsEmpty {
			get{ return this.isEmpty; }
		}

		public virtual int Version{
			get{ return 0;}
		}

		public string Serialize ()
		{
			return Serialize (STATIC_KEY);
		}

		public string Serialize (int key)
		{
			using (MemoryStream ms = new MemoryStream ()) {
				using (var output = new OutputStream (ms)) {
					this.Serialize (output);

					var buffer = ms.ToArray ();
					cryptor.Encode (buffer, key);

					var base64 = Convert.ToBase64String (buffer);
					if (this.Version > 0) {
						return "$" + this.Version.ToString ("00") + base64;
					} else {
						return base64;
					}
				}
			}
		}

		public bool DeSerialize (string base64)
		{
			try{
				// Any exception from decoding or reading is logged and turned into false.
				return DeSerialize (base64, STATIC_KEY);
			}catch(Exception e)
			{
				KernelService.Logger.Debug ("deserialize fail, message = {0}", e);
				return false;
			}
		}


		public bool DeSerialize (string base64, int key)
		{
			// Empty input counts as success but leaves IsEmpty true.
			if (string.IsNullOrEmpty (base64)) {
				return true;
			}

			var version = GetDataVersion (base64);

			// Data from another Version is rejected before decoding.
			if (version != this.Version) {
				return false;
			}

			if (version > 0) {
				//我们在开头加了基础版本号，读取后将其截取
				base64 = base64.Substring (3);
			}

			var buffer = Convert.FromBase64String (base64);
			cryptor.Encode (buffer, key);

			using (var input = new InputStream (buffer)) {
				this.DeSerialize (input);
			}

			// Set only after the subclass read finishes without throwing.
			this.isEmpty = false;

			return true;
		}
	}
}
