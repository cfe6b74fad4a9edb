/*
 * Walks directory objects page by page, asking the fetcher for a new page only when the cached
 * items run out. Every fetched page is appended to one growing list and index marks the current
 * item, so Reset replays the cached objects without fetching again. Enumeration ends the first
 * time GetNextPage returns null or an empty array.
 */
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Service
{
    public class DirectoryObjectEnumeratorClient : IEnumerator<DirectoryObjectDto>
    {
        private readonly IDirectoryObjectFetcher fetcher;
        private readonly List<DirectoryObjectDto> objects = new List<DirectoryObjectDto>();

        /// <summary>
        /// -1 means positioned before the first item; Current throws until MoveNext succeeds.
        /// </summary>
        int index = -1;

        public DirectoryObjectEnumeratorClient(IDirectoryObjectFetcher fetcher)
        {
            ExceptionHelper.ThrowIfNull(fetcher, nameof(fetcher));
            this.fetcher = fetcher;
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public DirectoryObjectDto Current
        {
            get
            {
                if (index < 0) throw new System.InvalidOperationException();
                return this.objects[index];
            }
        }

        public bool MoveNext()
        {
            // Example: with 3 cached objects and index 2, the test 2 < 2 fails and a page is
            // fetched; appending 2 objects and incrementing makes index 3, the first new object.
            if (index < this.objects.Count - 1)
            {
                index++;
                return true;
            }

            var objects = this.fetcher.GetNextPage();
            if (objects != null && objects.Length > 0)
            {
                this.objects.AddRange(objects);
                index++;
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Reset() => index = -1;

        /// <summary>
        /// Disposing releases the fetcher as well, so the enumerator owns it.
        /// </summary>
        public void Dispose()
        {
            fetcher.Dispose();
            objects.Clear();
            index = -1;
        }
    }
}
