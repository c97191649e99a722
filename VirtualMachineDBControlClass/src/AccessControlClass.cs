/*
 * Declares an internal class that has no fields, properties or methods.
 */
namespace VirtualMachine.DBControlClass
{
    class AccessControlClass
    {
    }
}
