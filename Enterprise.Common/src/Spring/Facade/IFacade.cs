/*
 * Disposable facade exposing a Definition object that resolves a TObject either from an expression
 * yielding an expression of a TObject factory, or from a PropertyInfo.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Enterprise.Common.Spring.Facade
{
    public interface IFacade : IDisposable
    {
        object Definition { get; }

        TObject Resolve<TObject>(Expression<Func<Expression<Func<TObject>>>> expression);

        object Resolve(PropertyInfo propertyInfo);
    }
}
