/*
 * Abstract Cmd1 subtype that only forwards its command type; ReadId derives from it.
 */
namespace QuariRo.Neman.Common
{
    public abstract class Cmd1Ans : Cmd1
    {
        protected Cmd1Ans(Cmd1Type commandType) : base(commandType)
        {
        }
    }
}
