/*
 * An empty COM-visible class, so Core's output has a type to register.
 */
using System.Runtime.InteropServices;

[ComVisible(true)]
public class Core
{
}
