/*
 * Serves a binary property value of a directory object, identified by object key, property name
 * and a hash of the bytes instead of a position. GetDataAsync parses the args, loads the object,
 * requires its class to be readable under the host settings, and returns the first blob value
 * whose hash matches. A missing object, an unreadable class, an empty property or no matching hash
 * gives null; unparsable args throw ArgumentException.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	[ServiceRegistration(typeof(IBinaryDataSource))]
	public class BinaryDataSourceDirectoryObjectValue : BinaryDataSource
	{
		public const string SourceId = "DirectoryValue";

		private readonly IDirectoryObjectProvider objectProvider;
		private readonly IHostAppOperationsSettings hostAppSettings;
		private readonly IBinaryUtils binaryUtils;

		public BinaryDataSourceDirectoryObjectValue(
			IDirectoryObjectProvider objectProvider,
			IHostAppOperationsSettings hostAppSettings,
			IBinaryUtils binaryUtils)
		{
			this.objectProvider = objectProvider;
			this.hostAppSettings = hostAppSettings;
			this.binaryUtils = binaryUtils;
		}

		public override string Id => SourceId;
		
		public override async Task<byte[]> GetDataAsync(string args)
		{
			ArgumentException.ThrowIfNullOrEmpty(args, nameof(args));

			// Unlike the approval source, malformed args throw here, and BinaryDataProvider has no
			// catch for this, so the exception escapes even when exceptions are suppressed.
			if (!SourceArgs.TryParse(args, out var sourceArgs))
				throw new ArgumentException(Resources.Strings.ErrorStringInvalid, nameof(args));
			
			Common.IDirectoryObject obj;
			try
			{
				obj = await objectProvider.GetObjectAsync(sourceArgs.ObjectId);
			}
			catch (DirectoryObjectNotFoundException)
			{
				return null;
			}

			if (!hostAppSettings.IsObjectTypeReadable(obj.Class))
				return null;

			var values = await obj.GetAllPropertyValuesAsync<object>(sourceArgs.PropertyName);
			if (values.IsNullOrEmpty())
				return null;
			
			// Matching by hash finds the value wherever it sits in the list; if two values share a
			// hash, the first one wins.
			foreach (var value in values)
			{
				if (value is not BinaryBlobDto blob)
					continue;
				if (sourceArgs.ValueHash != binaryUtils.CalculateValueHash(blob.Data))
					continue;
				
				return blob.Data;
			}

			return null;
		}
		
		/// <summary>
		/// The hash must come from IBinaryUtils.CalculateValueHash so that it matches the
		/// comparison in GetDataAsync.
		/// </summary>
		public static BinaryDataProviderId CreateProviderId(
			DirectoryObjectKey objId, string propName, int valueHash)
		{
			ArgumentNullException.ThrowIfNull(objId, nameof(objId));
			ArgumentException.ThrowIfNullOrEmpty(propName, nameof(propName));
			
			var sourceArgs = new SourceArgs(objId, propName, valueHash);
			return new BinaryDataProviderId(SourceId, sourceArgs.ToString());
		}
		
		private class SourceArgs
		{
			public DirectoryObjectKey ObjectId { get; }
			
			public string PropertyName { get; }
			
			public int ValueHash { get; }
			
			public SourceArgs(
				DirectoryObjectKey objectId, string propertyName, int valueHash)
			{
				ObjectId = objectId;
				PropertyName = propertyName;
				ValueHash = valueHash;
			}

			/// <summary>
			/// The hash is written in hexadecimal and read back with HexNumber, so a negative hash
			/// round-trips: -1 becomes FFFFFFFF and parses back to -1.
			/// </summary>
			public override string ToString() => $"{ObjectId}:{PropertyName}:{
				ValueHash.ToString("X", CultureInfo.InvariantCulture)}";
			
			public static bool TryParse(string str, out SourceArgs args)
			{
				args = null;
				if (String.IsNullOrEmpty(str))
					return false;

				var lastColonPos = str.LastIndexOf(':');
				if (lastColonPos < 0)
					return false;
				if (!Int32.TryParse(str.AsSpan(lastColonPos + 1), NumberStyles.HexNumber, 
					CultureInfo.InvariantCulture, out int valueHash))
				{
					return false;
				}
				
				var prevColonPos = str.LastIndexOf(':', lastColonPos - 1);
				if (prevColonPos < 0)
					return false;
				var propName = str.Substring(
					prevColonPos + 1, lastColonPos - prevColonPos - 1);
				if (String.IsNullOrEmpty(propName))
					return false;
				
				// Everything before the second-to-last colon is the object key, so a key
				// containing colons still parses.
				var objectIdStr = str.Substring(0, prevColonPos);
				DirectoryObjectKey objectId;
				// Any exception from key parsing counts as malformed args.
				try
				{
					objectId = DirectoryObjectKey.Parse(objectIdStr);
				}
				catch (Exception)
				{
					return false;
				}

				args = new SourceArgs(objectId, propName, valueHash);
				return true;
			}
		}
	}
}
