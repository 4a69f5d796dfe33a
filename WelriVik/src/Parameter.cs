/*
 * Generic parameter type that adds no members and passes its four constructor arguments to the
 * non-generic Parameter base.
 */
namespace WelriVik
{
     public abstract class Parameter<T> : Parameter
     {
          public Parameter(parameterType Definition, int driveCode, ParameterGroup owningGroup, string driveDescription)
               : base(Definition, driveCode, owningGroup, driveDescription) { }
     }
}
