/*
 * Enumerates the results of a directory search as bound directory objects. The search runs on
 * first use of MoveNext, Reset or Current, and all results are fetched into memory at once, so the
 * search iterator is disposed before enumeration starts and Dispose has nothing left to release.
 * Each read of Current binds the current raw result anew with the client context and pipelined
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Adsi;

public sealed class SearchResultEnumerator : AdmMarshalByRefObject, IEnumerator<IAdmTop>, IEnumerator, IDisposable
{
    private readonly DirectorySearcher searcher;

    private readonly ClientContext clientContext;

    private readonly bool pipelined;

    private IEnumerator innerEnumerator;

    private Func<AdmSearchResult, ClientContext, bool, IAdmTop> customBinderDelegate;

    private IEnumerator InnerEnumerator
    {
        get
        {
            // The search runs only once; later calls, including Reset, reuse the fetched results.
            if (innerEnumerator == null)
            {
                using ISearchResultIterator searchResultIterator = searcher.ExecuteSearch();
                innerEnumerator = searchResultIterator.FetchAll().GetEnumerator();
            }
            return innerEnumerator;
        }
    }

    public IAdmTop Current
    {
        get
        {
            // A custom binder, when set, replaces the standard binder for every later read of
            // Current.
            if (customBinderDelegate != null)
            {
                return customBinderDelegate((AdmSearchResult)InnerEnumerator.Current, clientContext, pipelined);
            }
            return AdmObjectBinder.BindToObject((AdmSearchResult)InnerEnumerator.Current, clientContext, pipelined);
        }
    }

    object IEnumerator.Current => Current;

    public Func<AdmSearchResult, ClientContext, bool, IAdmTop> CustomBinderDelegate
    {
        get
        {
            return customBinderDelegate;
        }
        set
        {
            customBinderDelegate = value;
        }
    }

    public SearchResultEnumerator(DirectorySearcher searcher, ClientContext clientContext, bool pipelined)
    {
        this.searcher = searcher;
        this.clientContext = clientContext;
        this.pipelined = pipelined;
    }

    public bool MoveNext()
    {
        return InnerEnumerator.MoveNext();
    }

    public void Reset()
    {
        InnerEnumerator.Reset();
    }

    public void Dispose()
    {
    }
}
