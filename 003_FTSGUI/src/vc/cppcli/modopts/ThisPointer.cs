/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace vc.cppcli.modopts
{
    class ThisPointer
    {
        public ThisPointer()
        {

        }
    }
}
