/*
 * Tracks the nested names of open SectionMarks in one lazily created shared instance. elementStack
 * is the live stack; currentStack is a snapshot refreshed on Push and UpdateCurrentStack but not
 * on Pop, so after an exception unwinds the marks it still holds the deepest path for
 * BuildElementPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.Migration
{
	internal class SectionContext
	{
		private static SectionContext instance;
		private string[] currentStack;
		private List<string> elementStack;

		public SectionContext()
		{
			currentStack = new string[0];
			elementStack = new List<string>();
		}

		public static SectionContext Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SectionContext();
				}
				return instance;
			}
		}

		public string BuildElementPath()
		{
			if (currentStack.Length < 1)
			{
				throw new IndexOutOfRangeException();
			}

			string bottom = currentStack[currentStack.Length - 1];
			if (currentStack.Length == 1)
			{
				return bottom;
			}

			string top = String.Join("/", currentStack, 0, currentStack.Length - 1);
			// For example ["A","B","C"] gives "'C' (A/B)"; an empty snapshot throws above.
			return String.Format("'{0}' ({1})", bottom, top);
		}

		public void UpdateCurrentStack()
		{
			this.currentStack = elementStack.ToArray();
		}

		public void Push(string nestedElementName)
		{
			elementStack.Add(nestedElementName);
			UpdateCurrentStack();
		}

		public void Pop()
		{
			if (elementStack.Count == 0)
			{
				return;
			}
			elementStack.RemoveAt(elementStack.Count - 1);
		}
	}
}
