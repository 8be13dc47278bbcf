/*
 * Marker attribute that takes a type; its constructor stores nothing.
 */
using System;

namespace System.Runtime.InteropServices {
    public sealed class MonoPInvokeCallbackAttribute : Attribute {
        public MonoPInvokeCallbackAttribute(Type type) {

        }
    }
}
