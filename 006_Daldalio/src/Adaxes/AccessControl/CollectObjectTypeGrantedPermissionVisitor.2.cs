/*
 * Base for visitors that collect a single set of object types on which one right is granted.
 * Subclasses pick the GUID from each entry and pass it to AddAllowedObjectTypeGuid. That method
 * filters the GUID by the acceptable types, records it, and stops visiting once every type, or as
 * many types as were requested, is allowed.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.AccessControl
{
	internal abstract class CollectObjectTypeGrantedPermissionVisitor : CollectGrantedPermissionVisitor
	{
		protected CollectObjectTypeGrantedPermissionVisitor(AccessToken accessToken,
															IEnumerable<string> acceptableObjectTypes,
															IServiceDirectorySchema serviceSchema)
			: base(accessToken, acceptableObjectTypes, serviceSchema)
		{ }

		public AllowedObjectTypesInfo AllowedObjectTypesInfo { get => allowedObjectTypesInfo; }

		protected void AddAllowedObjectTypeGuid(Guid objectTypeGuid)
		{
			// An empty GUID is not filtered and goes straight to AllowedObjectTypesInfo.
			if (objectTypeGuid != Guid.Empty && !IsObjectTypeAcceptable(objectTypeGuid))
				return;

			allowedObjectTypesInfo.AddAllowedObjectTypeGuid(objectTypeGuid);
			if (allowedObjectTypesInfo.AllowedForAll)
			{
				BreakVisiting();
				return;
			}

			// When acceptable types were given and the allowed set has reached their count, no
			// later role can add anything new, so the traversal ends.
			if (AcceptableObjectTypes != null
				&& AcceptableObjectTypes.Count == allowedObjectTypesInfo.AllowedFor.Count)
			{
				BreakVisiting();
			}
		}

		private readonly AllowedObjectTypesInfo allowedObjectTypesInfo = new AllowedObjectTypesInfo();
	}
}
