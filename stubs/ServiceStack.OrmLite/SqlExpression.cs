// Stand-in for ServiceStack.OrmLite's SqlExpression<T> (OrmLite is not served): turns a LINQ predicate into a SQL
// WHERE clause whose values are all parameters, and keeps the selected columns of a query.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ServiceStack.OrmLite
{
    public interface ISqlExpression
    {
        Dictionary<string, object> Params { get; }

        string ToSelectStatement();
    }

    public class SqlExpression<T> : ISqlExpression
    {
        private readonly ModelDefinition _model = ModelDefinition.For(typeof(T));
        private string _where;
        private string _select;

        public Dictionary<string, object> Params { get; } = new Dictionary<string, object>();

        public ModelDefinition ModelDef => _model;

        public SqlExpression<T> Where(Expression<Func<T, bool>> predicate)
        {
            _where = predicate == null ? null : Visit(predicate.Body);
            return this;
        }

        public SqlExpression<T> Select<TKey>(Expression<Func<T, TKey>> fields)
        {
            var body = fields.Body is UnaryExpression u && u.NodeType == ExpressionType.Convert ? u.Operand : fields.Body;
            var members = body is NewExpression n ? n.Arguments : (IEnumerable<Expression>) new[] { body };
            _select = string.Join(", ", members.Select(m => Column((MemberExpression) m)));
            return this;
        }

        public string ToSelectStatement()
        {
            var columns = _select ?? string.Join(", ", _model.FieldDefinitions.Select(f => OrmLiteUtils.Quote(f.FieldName)));
            return "SELECT " + columns + " FROM " + OrmLiteUtils.Quote(_model.ModelName) +
                   (_where == null ? "" : " WHERE " + _where);
        }

        private string AddParam(object value)
        {
            var name = "@p" + Params.Count;
            Params[name] = OrmLiteUtils.ToDbValue(value);
            return name;
        }

        private string Column(MemberExpression member) =>
            OrmLiteUtils.Quote(_model.GetField(member.Member.Name)?.FieldName ?? member.Member.Name);

        private static bool IsColumn(Expression e) =>
            e is MemberExpression m && m.Expression is ParameterExpression;

        private static Expression Strip(Expression e) =>
            e is UnaryExpression u && u.NodeType == ExpressionType.Convert ? Strip(u.Operand) : e;

        private string Visit(Expression e)
        {
            e = Strip(e);
            if (IsColumn(e))
            {
                var column = Column((MemberExpression) e);
                return e.Type == typeof(bool) ? column + " = 1" : column;
            }

            if (e is UnaryExpression not && not.NodeType == ExpressionType.Not)
            {
                return "NOT (" + Visit(not.Operand) + ")";
            }

            if (e is BinaryExpression b)
            {
                switch (b.NodeType)
                {
                    case ExpressionType.AndAlso: return "(" + Visit(b.Left) + " AND " + Visit(b.Right) + ")";
                    case ExpressionType.OrElse: return "(" + Visit(b.Left) + " OR " + Visit(b.Right) + ")";
                }

                var left = Operand(b.Left);
                var right = Operand(b.Right);
                if (right == null || left == null)
                {
                    var operand = left ?? right;
                    if (b.NodeType == ExpressionType.Equal) return operand + " IS NULL";
                    if (b.NodeType == ExpressionType.NotEqual) return operand + " IS NOT NULL";
                }

                switch (b.NodeType)
                {
                    case ExpressionType.Equal: return left + " = " + right;
                    case ExpressionType.NotEqual: return left + " <> " + right;
                    case ExpressionType.LessThan: return left + " < " + right;
                    case ExpressionType.LessThanOrEqual: return left + " <= " + right;
                    case ExpressionType.GreaterThan: return left + " > " + right;
                    case ExpressionType.GreaterThanOrEqual: return left + " >= " + right;
                }
            }

            throw new NotSupportedException("Expression not supported: " + e);
        }

        /// <summary>A column name, or a parameter holding the evaluated value (null for a null value).</summary>
        private string Operand(Expression e)
        {
            e = Strip(e);
            if (IsColumn(e)) return Column((MemberExpression) e);
            var value = Expression.Lambda(Expression.Convert(e, typeof(object))).Compile().DynamicInvoke();
            return value == null ? null : AddParam(value);
        }
    }
}
