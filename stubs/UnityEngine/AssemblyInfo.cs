// Engine stand-in (not Unity): the tests may set what only a test may set (the billing stand-in's approval).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
