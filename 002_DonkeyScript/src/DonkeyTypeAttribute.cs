/*
 * Declares a marker attribute that carries no data and takes no arguments.
 */
using System;
using System.Dynamic;

namespace DonkeyScript
{
    public class DonkeyTypeAttribute : Attribute
    {
        public DonkeyTypeAttribute() {
        }
    }
}
