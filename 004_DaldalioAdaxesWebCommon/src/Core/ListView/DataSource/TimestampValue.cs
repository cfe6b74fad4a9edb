/*
 * Wraps a long timestamp so ordering puts two special values after all others: long.MaxValue last,
 * 0 just before it, and the rest in numeric order.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
public struct TimestampValue : IComparable<TimestampValue>
{
#region Private members

private long value;

#endregion


#region Public methods

public TimestampValue(long value)
{
this.value = value;
}


/// <summary>
/// Equal values return 0 first, so MaxValue against MaxValue ties; for example, 0 vs 5 returns 1,
/// and 0 vs MaxValue returns -1.
/// </summary>
public int CompareTo(TimestampValue other)
{
if ((this.value == other.value))
{
return 0;
}
if ((this.value == long.MaxValue))
{
return 1;
}
if ((other.value == long.MaxValue))
{
return -1;
}
if ((this.value == 0))
{
return 1;
}
if ((other.value == 0))
{
return -1;
}
return (this.value.CompareTo(other.value));
}

public override bool Equals(object obj)
{
if ((obj == null))
{
return false;
}
if (!(obj is TimestampValue))
{
return false;
}
return this.Equals((TimestampValue)obj);
}

public override int GetHashCode()
{
return this.value.GetHashCode();
}

public bool Equals(TimestampValue obj)
{
return (this.value == obj.value);
}

#endregion
}
}
