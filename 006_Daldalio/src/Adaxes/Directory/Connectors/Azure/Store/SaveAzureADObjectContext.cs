/*
 * Holds the settings and shared results for one run that saves Azure AD objects. The property
 * names to select, the initial-sync flag, the skip-missing-objects flag and the cancellation token
 * are fixed at construction. A change timestamp and a parent path can be set while the run
 * proceeds. Failures go into one list that every failure method locks on, so adds, reads and
 * clears from different threads don't interleave, and reads return a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store {
	internal class SaveAzureADObjectContext {
		private readonly string[] selectValue;
		private readonly bool initialSync;
		private readonly bool skipNotExistentObjects;
		private readonly CancellationToken cancellationToken;

		private DateTime? whenChangedToSet;
		private AdsPath parentPath;

		/// <summary>
		/// Materializes the sequence once with ToArray, so later changes to the caller's sequence
		/// don't reach this context; a null sequence throws here before the main constructor runs.
		/// </summary>
		public SaveAzureADObjectContext(IEnumerable<string> selectValues, bool initialSync,
			bool skipNotExistentObjects, CancellationToken cancellationToken)
			: this(selectValues.ToArray(), initialSync, skipNotExistentObjects, cancellationToken) {
		}

		/// <summary>
		/// Shared by the four failure methods below, each of which locks on this list for its whole
		/// operation.
		/// </summary>
		private readonly List<SaveDirectoryObjectFailure> failures = new List<SaveDirectoryObjectFailure>();

		public SaveAzureADObjectContext(string[] selectValue, bool initialSync, bool skipNotExistentObjects,
			CancellationToken cancellationToken) {
			this.selectValue = selectValue;
			this.initialSync = initialSync;
			this.skipNotExistentObjects = skipNotExistentObjects;
			this.cancellationToken = cancellationToken;
		}

		/// <summary>
		/// Turns a lambda over Group into an array of property names through
		/// AzureADExtensions.ExtractPropertyNames, so callers can name the selected fields by
		/// expression instead of strings.
		/// </summary>
		public SaveAzureADObjectContext(Expression<Func<Group, object>> selectExpression, bool initialSync,
			bool skipNotExistentObjects, CancellationToken cancellationToken) {
			selectValue = AzureADExtensions.ExtractPropertyNames<Group>(selectExpression, false).ToArray();
			this.initialSync = initialSync;
			this.skipNotExistentObjects = skipNotExistentObjects;
			this.cancellationToken = cancellationToken;
		}

		public string[] SelectValue => selectValue;
		public bool InitialSync => initialSync;
		public bool SkipNotExistentObjects => skipNotExistentObjects;

		/// <summary>
		/// Guarded by a lock on this instance, because a nullable DateTime is too large to be read
		/// or written atomically, and a reader racing a writer could otherwise see a torn value.
		/// </summary>
		public DateTime? WhenChangedToSet {
			get { lock(this) return whenChangedToSet; }
			set { lock(this) whenChangedToSet = value; }
		}

		public AdsPath ParentPath {
			get => parentPath;
			set => parentPath = value;
		}

		public CancellationToken CancellationToken => cancellationToken;

		public void AddFailure(SaveDirectoryObjectFailure failure) {
			lock(failures) {
				failures.Add(failure);
			}
		}

		public void AddFailures(IEnumerable<SaveDirectoryObjectFailure> failuresToAdd) {
			lock(failures) {
				failures.AddRange(failuresToAdd);
			}
		}

		/// <summary>
		/// Copies the list into a new array under the lock, so the caller can enumerate the result
		/// while other threads keep adding failures.
		/// </summary>
		public SaveDirectoryObjectFailure[] GetFailures() {
			lock(failures) {
				return failures.ToArray();
			}
		}

		public void ClearFailures() {
			lock(failures) {
				failures.Clear();
			}
		}
	}
}
