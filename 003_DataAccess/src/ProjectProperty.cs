/*
 * A plain record for one displayed project property: its id, display name, value text and the
 * category it is grouped under; nothing validates or changes the values.
 */
namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class ProjectProperty
    {
        public ProjectProperty()
        {

        }

        public ProjectProperty(string propertyId, string propertyName, string propertyValue, string propertyType)
        {
            this.PropertyId = propertyId;
            this.PropertyName = propertyName;
            this.PropertyValue = propertyValue;
            this.PropertyType = propertyType;
        }

        public string PropertyId { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
        public string PropertyType { get; set; }
    }
}
