/*
 * Describes one command parameter by an optional name, an optional DbType and a value. AddTo
 * copies the parameter onto an IDbCommand. Equality and hashing cover all three parts, comparing
 * byte arrays with ByteArrayComparer and other values with default equality.
 */
using System;
using System.Data;
using Daldalio.Adaxes.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Logging
{
	public sealed class SqlQueryParameter
	{
		public SqlQueryParameter(string parameterName, object value)
			: this(parameterName, null, value)
		{ }

		public SqlQueryParameter(DbType dbType, object value)
			: this(null, dbType, value)
		{ }

		public SqlQueryParameter(string parameterName, DbType? dbType, object value)
		{
			this.parameterName = parameterName;
			this.value = value;
			this.dbType = dbType;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}

			SqlQueryParameter other = obj as SqlQueryParameter;
			if (other == null)
			{
				return false;
			}
			if (dbType != other.dbType)
			{
				return false;
			}
			if (parameterName != other.parameterName)
			{
				return false;
			}
			// Two null values are equal; a null value and a non-null value are not.
			if (value == null || other.Value == null)
			{
				if (value != null || other.Value != null)
				{
					return false;
				}
			}
			else
			{
				// Values of different runtime types never match, so an int 1 and a long 1 make
				// different parameters.
				if (value.GetType() != other.value.GetType())
				{
					return false;
				}
				if (!GetValueComparer(value.GetType()).Equals(value, other.Value))
				{
					return false;
				}
			}

			return true;
		}

		public override int GetHashCode()
		{
			// Mixes the DbType, the name and the value, choosing the value comparer the same way
			// Equals does, so equal parameters hash alike. A null name or a null value contributes
			// 0.
			int hashCode = (dbType.GetHashCode() * 397 ^ (parameterName != null ? parameterName.GetHashCode() : 0));
			int valueHashCode = 0;
			if (value != null)
			{
				valueHashCode = GetValueComparer(value.GetType()).GetHashCode(value);
			}

			return hashCode * 397 ^ valueHashCode;
		}

		public override string ToString()
		{
			// An unnamed parameter prints as, for example, ?=NULL, and a named one as
			// @DatabaseName=Logs.
			string name = string.IsNullOrEmpty(parameterName) ? "?" : "@" + parameterName;
			string val = value == null ? "NULL" : value.ToString();
			return name + "=" + val;
		}

		public string ParameterName
		{
			get { return parameterName; }
		}

		public DbType? DBType
		{
			get { return dbType; }
		}

		public object Value
		{
			get { return value; }
		}

		public void AddTo(IDbCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			IDbDataParameter parameter = command.CreateParameter();
			// A null or empty name leaves the provider's parameter name unset. A null DbType
			// leaves the type for the provider to decide.
			if (!string.IsNullOrEmpty(parameterName))
			{
				parameter.ParameterName = parameterName;
			}
			if (dbType != null)
			{
				parameter.DbType = dbType.Value;
			}
			// A null value is sent as DBNull.Value, which ADO.NET uses to represent SQL NULL.
			parameter.Value = value ?? DBNull.Value;
			command.Parameters.Add(parameter);
		}
		
		private DbType? dbType;

		private readonly string parameterName;

		private readonly object value;

		private static IEqualityComparer GetValueComparer(Type valueType)
		{
			if (valueType == typeof(byte[]))
			{
				return ByteArrayComparer.Default;
			}

			return EqualityComparer<object>.Default;
		}
	}
}
