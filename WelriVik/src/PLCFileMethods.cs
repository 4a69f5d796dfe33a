/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace WelriVik
{
     class PLCFileMethods
     {
          public PLCFileMethods()
          {

          }
     }
}
