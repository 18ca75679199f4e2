/*
 * Computes the SQL min or max of one mapped column over a table query, optionally narrowed by a
 * predicate, and returns the scalar through a background task. Every public Min/Max overload,
 * typed or untyped, funnels into ExecuteAggregateQuery. It turns the selected property into its
 * mapped column, builds text such as max(`Price`) and pairs it with the query, filtered if a
 * predicate was given. ExecuteScalar then runs that text while holding the query's lock, and logs
 * and rethrows any failure. The stored base query is never reassigned, so one instance can serve
 * many aggregate calls.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Sqlite.Queries;
using SQLite;
using TableMapping = SQLite.TableMapping;

namespace Prinonor.EntityModel.Sqlite
{
    public class SqliteAggregateEntityQuery<TInterface> : IEntityAggregateQuery<TInterface>, IEntityAggregateQuery
        where TInterface : class
    {
        /// <summary>
        /// Function names spliced verbatim in front of the quoted column name when the aggregate
        /// text is built.
        /// </summary>
        private const string SqlMin = "min";
        private const string SqlMax = "max";

        /// <summary>
        /// Base table query that every aggregate call starts from; a predicate only narrows a local
        /// copy of the reference.
        /// </summary>
        private readonly TableQueryExt<TInterface> _query;

        internal SqliteAggregateEntityQuery(TableQueryExt<TInterface> query)
        {
            SimpleContracts.RequiresNotNull(query, "query");
            _query = query;
        }

        public Task<TResult> Min<TResult>(Expression<Func<TInterface, TResult>> propertySelection,
            CancellationToken cancellationToken)
        {
            // A null predicate means the aggregate covers every row the base query selects.
            return ExecuteAggregateQuery<TResult>(SqlMin, propertySelection, null, cancellationToken);
        }

        public Task<TResult> Min<TResult>(Expression<Func<TInterface, TResult>> propertySelection,
            Expression<Func<TInterface, bool>> predicate,
            CancellationToken cancellationToken)
        {
            return ExecuteAggregateQuery<TResult>(SqlMin, propertySelection, predicate, cancellationToken);
        }

        public Task<TResult> Max<TResult>(Expression<Func<TInterface, TResult>> propertySelection,
            CancellationToken cancellationToken)
        {
            return ExecuteAggregateQuery<TResult>(SqlMax, propertySelection, null, cancellationToken);
        }

        public Task<TResult> Max<TResult>(Expression<Func<TInterface, TResult>> propertySelection,
            Expression<Func<TInterface, bool>> predicate,
            CancellationToken cancellationToken)
        {
            return ExecuteAggregateQuery<TResult>(SqlMax, propertySelection, predicate, cancellationToken);
        }

        public Task<TResult> Min<TResult>(Expression propertySelection, CancellationToken cancellationToken)
        {
            // Routes to the overload below, which does the lambda check, with no predicate.
            return Min<TResult>(propertySelection, null, cancellationToken);
        }

        public Task<TResult> Min<TResult>(Expression propertySelection, Expression predicate,
            CancellationToken cancellationToken)
        {
            // Accepts a plain Expression so callers without the static delegate type can use it;
            // anything that is not a LambdaExpression is rejected with ArgumentException, while
            // the predicate is passed through unchecked.
            var lambda = propertySelection as LambdaExpression;
            if (lambda == null) {
                throw new ArgumentException("The given expression is no lambda expression");
            }
            return ExecuteAggregateQuery<TResult>(SqlMin, lambda, predicate, cancellationToken);
        }

        public Task<TResult> Max<TResult>(Expression propertySelection, CancellationToken cancellationToken)
        {
            return Max<TResult>(propertySelection, null, cancellationToken);
        }

        public Task<TResult> Max<TResult>(Expression propertySelection, Expression predicate,
            CancellationToken cancellationToken)
        {
            var lambda = propertySelection as LambdaExpression;
            if (lambda == null) {
                throw new ArgumentException("The given expression is no lambda expression");
            }
            return ExecuteAggregateQuery<TResult>(SqlMax, lambda, predicate, cancellationToken);
        }

        /// <summary>
        /// Yields the property name only when the lambda body is a direct member access, e.g. x
        /// =&gt; x.Price gives "Price"; a body wrapped in a conversion such as x =&gt;
        /// (long)x.Count has a Convert node and fails the requirement.
        /// </summary>
        private string MemberAccessFromExpression(LambdaExpression propertySelection)
        {
            SimpleContracts.Requires<ArgumentException>(
                propertySelection.Body.NodeType == ExpressionType.MemberAccess,
                "The given projection is no valid member access expression");

            var memberExpression = (MemberExpression) propertySelection.Body;
            return memberExpression.Member.Name;
        }

        private Task<TResult> ExecuteAggregateQuery<TResult>(string func, LambdaExpression propertySelection,
            Expression predicate,
            CancellationToken cancellationToken)
        {
            string propertyName = MemberAccessFromExpression(propertySelection);
            // The table mapping translates the property name into the column, whose Name is what
            // goes into the SQL text.
            TableMapping.Column column = _query.Table.FindColumnWithPropertyName(propertyName);

            return ExecuteAggregateQuery<TResult>(func, column, predicate, cancellationToken);
        }

        private Task<TResult> ExecuteAggregateQuery<TResult>(string func, TableMapping.Column column,
            Expression predicate,
            CancellationToken cancellationToken)
        {
            //build command:
            string command = func + "(`" + column.Name + "`)";
            // With func "min" and a column named Price, command is min(`Price`); the backticks
            // quote the identifier. Where is applied to a local so the field stays unfiltered.
            TableQueryExt<TInterface> query = _query;
            if (predicate != null) {
                query = query.Where(predicate);
            }

            // Passing the token to StartNew means a token already cancelled before the task starts
            // cancels it without running; TaskScheduler.Default keeps the work off any ambient
            // scheduler.
            return Task.Factory.StartNew(() => ExecuteScalar<TResult>(cancellationToken, query, command),
                cancellationToken, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
        }

        private static TResult ExecuteScalar<TResult>(CancellationToken cancellationToken, TableQueryExt<TInterface>
            query, string command)
        {
            // Checked again inside the task because cancellation may arrive between scheduling and
            // execution.
            cancellationToken.ThrowIfCancellationRequested();

            // The lock spans both command generation and execution so nothing else uses the
            // connection in between.
            using (query.Lock()) {
                try {
                    return query.GenerateCommand(command).ExecuteScalar<TResult>();
                }
                catch (Exception e) {
                    // The command text and exception are logged before the bare throw rethrows
                    // with the original stack trace.
                    Logger.Error(string.Format("Could not execute Scalar Query with command: {0}. Exception: {1}",
                        command, e));
                    throw;
                }
            }
        }
    }
}
