using System.Collections.Generic;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    /// <summary>
    /// Something selectable in the topology (a compartment or a link) whose details the property
    /// panel shows.
    /// </summary>
    public interface IPropertyProvider
    {
        IList<IList<PointD>> DisplaySeries { get; }

        bool ExtendedPropertiesVisible { get; }

        bool ParametersVisible { get; }

        bool GraphVisible { get; }

        string TypeText { get; }

        string Title { get; }

        bool Active { get; }

        bool Selected { get; set; }

        IList<IModelParamBinding> ParameterBindings { get; }
    }
}
