/*
 * An empty IModel class with no fields, so no instance carries any data.
 */
namespace D9.Model.BaseInfo
{
    public class AttributeInputModel : Interface.Model.IModel 
    {
    }
}
