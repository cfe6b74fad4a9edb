/*
 * Models an SPML batch request that carries other requests, plus attributes for how to process
 * them and what to do on error, mapped to XML by XmlSerializer attributes. Constructors chain down
 * to the widest one. It passes requestId and executionMode to Request and copies any supplied
 * nested requests into an OpenContentWrapCollection owned by this instance. NestedRequests is
 * XmlIgnore and creates its collection on first read, so it never returns null. Equality and
 * hashing extend Request's with the two mode attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Batch
{
	/// <summary>
	/// One Batch request for containing set of other requests.
	/// </summary>
	[XmlRoot(ElementName = BatchRequest.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:batch")]
	public class BatchRequest : Request
	{
		public const string ElementName = "batchRequest";

		private ProcessingMode processingMode;
		/// <summary>
		/// Starts at Exit, the same value DefaultValue names on OnError, so XmlSerializer leaves
		/// the attribute out for a new instance.
		/// </summary>
		private OnError onError = OnError.Exit;
		private OpenContentWrapCollection<Request> nestedRequests;

		public BatchRequest()
		{
		}

		/// <summary>
		/// Defaults to Sequential processing and Exit on error, with no request id and
		/// ExecutionMode.None.
		/// </summary>
		public BatchRequest(IList<Request> nestedRequests)
			: this(nestedRequests, ProcessingMode.Sequential, OnError.Exit)
		{
		}

		public BatchRequest(
			IList<Request> nestedRequests, ProcessingMode processingMode, OnError onError)
			: this(nestedRequests, processingMode, onError, null, ExecutionMode.None)
		{
		}

		public BatchRequest(
			IList<Request> nestedRequests, ProcessingMode processingMode, OnError onError,
			string requestId, ExecutionMode executionMode)
			: base(requestId, executionMode)
		{
			// A null list leaves the field null, and the NestedRequests getter builds an empty
			// collection later. Items are added one by one, so the caller's list is not kept.
			if (nestedRequests != null)
			{
				this.nestedRequests = new OpenContentWrapCollection<Request>(this);
				foreach (var nestedRequest in nestedRequests)
					this.NestedRequests.Add(nestedRequest);
			}
			this.ProcessingMode = processingMode;
			this.OnError = onError;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			BatchRequest other = obj as BatchRequest;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			return this.ProcessingMode == other.ProcessingMode
				&& this.OnError == other.OnError;
		}

		/// <summary>
		/// XORs the base hash with both enum hashes and a fixed constant. It mixes only fields that
		/// Equals also compares, so equal batches hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode()
				^ ProcessingMode.GetHashCode()
				^ OnError.GetHashCode()
				^ 201999935;
		}

		/// <summary>
		/// Indicates whether or not the batch request should be processed in parallel or sequentially.
		/// </summary>
		[XmlAttribute("processing")]
		[DefaultValue(ProcessingMode.Sequential)]
		public ProcessingMode ProcessingMode
		{
			get
			{
				return this.processingMode;
			}
			set
			{
				this.processingMode = value;
			}
		}

		/// <summary>
		/// Specifies the behavior expected in the event that there is an error in processing of a request in a "batchRequest" element.
		/// </summary>
		[XmlAttribute("onError")]
		[DefaultValue(OnError.Exit)]
		public OnError OnError
		{
			get
			{
				return this.onError;
			}
			set
			{
				this.onError = value;
			}
		}

		/// <summary>
		/// Collection of nestedRequests
		/// </summary>
		[XmlIgnore]
		public ICollection<Request> NestedRequests
		{
			get
			{
				Contract.Ensures(Contract.Result<ICollection<Request>>() != null);
				// Created lazily with this batch as owner, so an instance from the parameterless
				// constructor still returns a usable empty collection.
				return this.nestedRequests ??
					(this.nestedRequests = new OpenContentWrapCollection<Request>(this));
			}
		}
	}
}
