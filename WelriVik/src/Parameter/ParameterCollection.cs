using System.Collections.ObjectModel;

namespace WelriVik.Parameter
{
    /// <summary>
    /// The parameters shown in a list; the parameter list page binds one statically.
    /// </summary>
    public class ParameterCollection : ObservableCollection<Parameter>
    {
    }
}
