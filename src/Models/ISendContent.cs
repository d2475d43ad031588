/*
 * Contract for types that can turn themselves into a byte array through serialize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace MyBus.Models
{
    public interface ISendContent
    {
        byte[] serialize();
    }
}
