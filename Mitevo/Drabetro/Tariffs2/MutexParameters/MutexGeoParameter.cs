using Mitevo.Drabetro.Tariffs2.Interfaces;
using Mitevo.Drabetro.Tariffs2.Parameters;

namespace Mitevo.Drabetro.Tariffs2.MutexParameters
{
    /// <summary>
    /// Holds a geo point and a geozone, of which only the selected one acts as the condition.
    /// </summary>
    public class MutexGeoParameter : IParameter
    {
        public GeoPointParameter GeoPointParameter { get; private set; }
        public GeozoneParameter GeozoneParameter { get; private set; }

        private IParameter m_selectedParameter;
        public IParameter SelectedParameter
        {
            get { return m_selectedParameter; }
            // Values of any other type are silently ignored, leaving the previous selection in
            // place.
            set
            {
                if (value is GeoPointParameter || value is GeozoneParameter)
                {
                    m_selectedParameter = value;
                }
            }
        }

        /// <summary>
        /// Reads and writes go to the selected parameter only; with nothing selected it reads as
        /// disabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return this.SelectedParameter != null && this.SelectedParameter.IsEnabled; }
            set
            {
                if (this.SelectedParameter != null)
                {
                    this.SelectedParameter.IsEnabled = value;
                }
            }
        }

        public string ParameterName
        {
            get
            {
                if (SelectedParameter is GeoPointParameter)
                    return "GeoPoint";
                if (SelectedParameter is GeozoneParameter)
                    return "Geozone";
                return string.Empty;
            }
        }

        public bool IsCondition
        {
            get { return true; }
        }

        public MutexGeoParameter(GeoPointParameter geoPointParameter, GeozoneParameter geozoneParameter)
        {
            GeoPointParameter = geoPointParameter;
            GeozoneParameter = geozoneParameter;
            // The zone wins when it is enabled; otherwise the point is selected even if it is
            // disabled.
            SelectedParameter = geozoneParameter.IsEnabled ? (IParameter)geozoneParameter : geoPointParameter;
            IsEnabled = SelectedParameter.IsEnabled;
        }

        /// <summary>
        /// Only parameters of the same kind can conflict; a point never conflicts with a zone.
        /// </summary>
        public bool FindConflict(IParameter parameter)
        {
            if (parameter is MutexGeoParameter)
            {
                var param = (MutexGeoParameter)parameter;
                if (this.SelectedParameter is GeoPointParameter && param.SelectedParameter is GeoPointParameter)
                {
                    return this.GeoPointParameter.FindConflict(param.SelectedParameter);
                }
                if (this.SelectedParameter is GeozoneParameter && param.SelectedParameter is GeozoneParameter)
                {
                    return this.GeozoneParameter.FindConflict(param.SelectedParameter);
                }
            }

            return false;
        }

        public override string ToString()
        {
            if (SelectedParameter is GeoPointParameter)
                return GeoPointParameter.ToString();
            if (SelectedParameter is GeozoneParameter)
                return GeozoneParameter.ToString();
            return string.Empty;
        }

        public string GetDetails()
        {
            // This throws if no parameter is selected, although the constructor always selects
            // one.
            if (SelectedParameter.IsEnabled == false)
            {
                return string.Empty;
            }
            if (SelectedParameter is GeoPointParameter)
                return ((GeoPointParameter)SelectedParameter).GetDetails();
            if (SelectedParameter is GeozoneParameter)
                return ((GeozoneParameter)SelectedParameter).GetDetails();
            return string.Empty;
        }
    }
}
