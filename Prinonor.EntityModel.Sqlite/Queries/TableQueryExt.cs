using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;

namespace Prinonor.EntityModel.Sqlite.Queries
{
	/// <summary>
	/// A table query on a <see cref="SQLiteConnectionWithLock"/>, built from expressions by sqlite-net's <see cref="TableQuery{T}"/>.
	/// Callers take the connection's lock (<see cref="Lock"/>) around executing it.
	/// </summary>
	internal class TableQueryExt<T>
	{
		/// <summary>
		/// Looked up once per T through reflection, because TableQuery&lt;T&gt;.GenerateCommand is
		/// not public. If no such method exists this is null, and GenerateCommand then fails with
		/// NullReferenceException.
		/// </summary>
		private static readonly MethodInfo GenerateCommandMethod =
			typeof(TableQuery<T>).GetMethod("GenerateCommand", BindingFlags.Instance | BindingFlags.NonPublic);

		private readonly TableQuery<T> _query;

		/// <summary>
		/// Every query derived through New shares this connection, and so shares its lock.
		/// </summary>
		public SQLiteConnectionWithLock Connection { get; }

		public TableMapping Table => _query.Table;

		public TableQueryExt(SQLiteConnectionWithLock connection, TableMapping mapping)
			: this(connection, new TableQuery<T>(connection))
		{
		}

		private TableQueryExt(SQLiteConnectionWithLock connection, TableQuery<T> query)
		{
			Connection = connection;
			_query = query;
		}

		public IDisposable Lock() => Connection.Lock();

		public TableQueryExt<T> Where(Expression<Func<T, bool>> predExpr) => New(_query.Where(predExpr));

		/// <summary>
		/// Filters with a lambda given untyped; a null predicate filters nothing.
		/// </summary>
		public TableQueryExt<T> Where(Expression predExpr)
		{
			// A null predicate returns this same query unchanged, so null means no filter.
			if (predExpr == null) return this;
			// A non-lambda throws InvalidCastException here. Rebuilding as Func<T, bool> throws
			// ArgumentException if the parameter is not T or the body is not bool.
			var lambda = (LambdaExpression) predExpr;
			return Where(Expression.Lambda<Func<T, bool>>(lambda.Body, lambda.Parameters));
		}

		public TableQueryExt<T> Skip(int n) => New(_query.Skip(n));

		public TableQueryExt<T> Take(int n) => New(_query.Take(n));

		public TableQueryExt<T> OrderBy<U>(Expression<Func<T, U>> orderExpr) => New(_query.OrderBy(orderExpr));

		public TableQueryExt<T> OrderByDescending<U>(Expression<Func<T, U>> orderExpr) => New(_query.OrderByDescending(orderExpr));

		public List<T> ToList() => _query.ToList();

		public int Count() => _query.Count();

		public T ElementAt(int index) => _query.ElementAt(index);

		public T First() => _query.First();

		public T FirstOrDefault() => _query.FirstOrDefault();

		public int Delete(Expression<Func<T, bool>> predExpr) => _query.Delete(predExpr);

		/// <summary>
		/// The command selecting <paramref name="selectionList"/> from the rows this query filters.
		/// </summary>
		public SQLiteCommand GenerateCommand(string selectionList)
		{
			// selectionList becomes the SELECT column list, e.g. "min(`Price`)" from the aggregate
			// query. Exceptions thrown by the method arrive wrapped in TargetInvocationException.
			return (SQLiteCommand) GenerateCommandMethod.Invoke(_query, new object[] {selectionList});
		}

		private TableQueryExt<T> New(TableQuery<T> query) => new TableQueryExt<T>(Connection, query);
	}
}
