public class Probe { [Xunit.Fact] public void P() { } }
