/*
 * Empty class whose only trait is implementing IModel.
 */
using D9.Interface.Model;

namespace D9.Model.Api
{
    public class ZTModel:IModel
    {
    }
}
