/*
 * Boards tell commands apart by their subclass type. Key and Sell keep the parameters they are
 * given, and the other subclasses get an empty array through params.
 */
namespace DeviceService.Devices
{
    public class UCBCommand
    {
        public object[] Parameters { get; }

        public UCBCommand(params object[] parameters)
        {
            Parameters = parameters;
        }
    }

    public class Revision : UCBCommand { }

    public class Status : UCBCommand { }

    public class Escrow : UCBCommand { }

    public class Key : UCBCommand
    {
        public Key(object[] parameters) : base(parameters) { }
    }

    public class Sell : UCBCommand
    {
        public Sell(object[] parameters) : base(parameters) { }
    }
}
