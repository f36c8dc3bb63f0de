using System;
using System.Linq.Expressions;
using System.Reflection;

namespace bramerio
{
    /// <summary>
    /// 表达式求值扩展
    /// </summary>
    public static class ExpressionHelpers
    {
        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lamba"></param>
        /// <returns></returns>
        public static T GetPropertyValue<T>(this Expression<Func<T>> lamba)
        {
            // The expression is compiled on every call, so each read pays the compilation cost.
            return lamba.Compile().Invoke();
        }
        /// <summary>
        /// 设置值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lamba"></param>
        /// <param name="value"></param>
        public static void SetPropertyValue<T>(this Expression<Func<T>> lamba, T value)
        {
            // The body must be a property access such as () => obj.Name; anything else makes the
            // cast fail or the member lookup throw.
            var expression = (lamba.Body as MemberExpression);
            var propertyInfo = (PropertyInfo)expression.Member;
            var target = Expression.Lambda(expression.Expression).Compile().DynamicInvoke();
            propertyInfo.SetValue(target, value, null);
        }
    }
}
