using System;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Holds information about <see cref="AdmObject"/> and its interface.
	/// <para>
	/// <see cref="PipelinedObjectType"/> and <see cref="PrimaryInterfaceType"/>
	/// can be resolved with extensions  <see cref="AdmObjectTypeExtensions.GetPipelinedObjectType(Type, bool?)"/>
	/// and <see cref="AdmObjectTypeExtensions.GetPrimaryInterfaceType(Type)"/>
	/// accordingly.
	/// </para> 
	/// </summary>
	public class AdmObjectTypeInfo
	{
		/// <summary>
		/// May be null; only the primary interface is required.
		/// </summary>
		private readonly Type pipelinedType;
		private readonly Type primaryInterface;

		/// <summary>
		/// Creates an instance of <see cref="AdmObjectTypeInfo"/>.
		/// </summary>
		/// <param name="pipelinedType"><see cref="AdmObject"/> implementation.</param>
		/// <param name="primaryInterface"><see cref="AdmObject"/>'s primary interface.</param>
		public AdmObjectTypeInfo(Type pipelinedType, Type primaryInterface)
		{
			this.pipelinedType = pipelinedType;
			// A missing primary interface fails here at construction rather than later on first
			// use.
			this.primaryInterface = primaryInterface
				?? throw new ArgumentNullException(nameof(primaryInterface));
		}

		/// <summary>
		/// Gets an <see cref="AdmObject"/> implementation.
		/// </summary>
		public Type PipelinedObjectType
		{
			get { return pipelinedType; }
		}

		/// <summary>
		/// Gets an <see cref="AdmObject"/> primary interface.
		/// </summary>
		public Type PrimaryInterfaceType
		{
			get { return primaryInterface; }
		}
	}
}
