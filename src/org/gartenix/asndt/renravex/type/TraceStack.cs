using System.Collections.Generic;
using System.Text;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
namespace org.gartenix.asndt.renravex.type
{
  public class TraceStack
  {
    /// <summary></summary>
    /// <remarks>
    /// Identifies a structured type used to construct a hierarchical representation of structured type information.
    /// Each item in the structure types list is an AsnTriplet identified by value, type, and converter.
    /// A list is used rather than a stack because items in the middle are read by index.
    /// </remarks>
    List<AsnTriplet> structuredTypeStack;

    /// <summary>Identifies a stack which helps trace out the hierarchy from root 
    /// to current position in specified ASN.1 type instance. 
    /// </summary> 
    Stack<string> componentsStack;

    /// <summary>Push the specified reference AsnTriplet info to the end of traceStack internal AsnTriplet list. </summary> 
    internal void Push(object value, AsnType type, AsnConverter converter)
    {
      // Push and PopTriplet must be paired by callers; popping an empty list throws.
      structuredTypeStack.Add(new AsnTriplet(value, type, converter));
    }

    /// <summary>Delete the last AsnTriplet from the internal AsnTriplet list. </summary> 
    internal void PopTriplet()
    {
      structuredTypeStack.RemoveAt(structuredTypeStack.Count - 1);
    }

    /// <summary>Get the last N refer AsnTriplet info. </summary> 
    internal AsnTriplet PeekTriplet(int n)
    {
      // An n of 0 gives the most recently pushed triplet, an n of 1 gives the one before it, and
      // so on. An n at or beyond Count throws.
      return structuredTypeStack[structuredTypeStack.Count - n - 1];
    }

    /// <summary>Push the specified integer to internals element.</summary> 
    internal void PushIndex(int s)
    {
      // Array indexes are stored as strings, so they appear in the path, for example
      // "list.3.name".
      PushComponent(s.ToString());
    }

    /// <summary>Push the specified string to internals element.</summary> 
    internal void PushComponent(string s)
    {
      componentsStack.Push(s);
    }

    /// <summary>Delete one element from internals element. </summary> 
    internal void PopComponent()
    {
      componentsStack.Pop();
    }

    /// <summary>Gets the components from root to current position joined by '.', as shown before error messages.</summary> 
    public string ComponentsPath
    {
      get
      {
        StringBuilder sb = new StringBuilder();
        string[] components = componentsStack.ToArray();

        // Stack.ToArray puts the top item first, so the loop runs backwards to print from the root
        // to the current position.
        for (int i = components.Length - 1; i >= 0; i--)
        {
          string component = components[i];
          sb.Append(component);

          if (i != 0)
            sb.Append('.');
        }

        return sb.ToString();
      }

    }

    public  TraceStack():base()
    {
      structuredTypeStack = new List<AsnTriplet>();
      componentsStack = new Stack<string>();
    }
  }
}
