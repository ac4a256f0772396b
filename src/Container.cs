using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// A part of the LDF text: a section, a block or a definition, with its properties and the
    /// parts inside it.
    /// </summary>
    public class Container
    {
        public class Prop
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public int Line { get; set; }
            public bool IsValid() { return false; }
        }


        public Container(string text) { }

        public string Name { get; set; }
        public int Line { get; set; }
        public List<Container> Containers { get; } = new List<Container>();
        public List<Prop> Props { get; } = new List<Prop>();
        public Container FindContainer(string name) { return null; }
        public Container FindContainer(string name, int n) { return null; }
        public Prop FindProperty(string name) { return null; }
        public bool IsValid() { return false; }
        public string GetText() { return string.Empty; }
    }
}
