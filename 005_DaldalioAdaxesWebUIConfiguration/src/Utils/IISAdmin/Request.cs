/*
 * Exposes the details of one request, read from a RscaWrapper.RequestInfo, together with the id of
 * the process that handles it. Every property except ProcessId reads straight through to the
 * stored info.
 */
using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.IISAdmin
{
	/// <summary>
	/// .NET representation of RsCa_Request object.
	/// </summary>
	internal sealed class Request
	{
		private readonly RscaWrapper.RequestInfo request;

		/// <summary>
		/// The process id does not come from the request info. The constructor's caller supplies it
		/// separately.
		/// </summary>
		private readonly int processId;

		/// <summary>
		/// Both values are stored as given and never reassigned, so each property returns whatever
		/// the wrapped info holds.
		/// </summary>
		internal Request(int initProcessId, RscaWrapper.RequestInfo initRequest)
		{
			request = initRequest;
			processId = initProcessId;
		}

		internal string ClientIPAddr
		{
			get { return request.ClientIP; }
		}

		internal string ConnectionId
		{
			get { return request.ConnectionId; }
		}

		internal string CurrentModule
		{
			get { return request.CurrentModule; }
		}

		internal string HostName
		{
			get { return request.HostName; }
		}

		internal string LocalIPAddress
		{
			get { return request.LocalIPAddress; }
		}

		internal int LocalPort
		{
			get { return request.LocalPort; }
		}

		internal PipelineState PipelineState
		{
			get { return request.PipelineState; }
		}

		internal int ProcessId
		{
			get { return processId; }
		}

		internal string RequestId
		{
			get { return request.RequestId; }
		}

		internal int SiteId
		{
			get { return request.SiteId; }
		}

		internal int TimeElapsed
		{
			get { return request.TimeElapsed; }
		}

		internal int TimeInModule
		{
			get { return request.TimeInModule; }
		}

		internal int TimeInState
		{
			get { return request.TimeInState; }
		}

		internal String Url
		{
			get { return request.Url; }
		}

		internal String Verb
		{
			get { return request.Verb; }
		}
	}
}
