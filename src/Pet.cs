/*
 * Thing subtype with no behaviour of its own beyond a default constructor.
 */
using Framework;

public class Pet : Thing
{
    public Pet() : base() {}
}
