/*
 * A ViewCell subclass adding nothing beyond a parameterless constructor.
 */
namespace DorraNor.Bindings
{
    public class CustomCell : ViewCell
    {
        public CustomCell(){}
    }
}
