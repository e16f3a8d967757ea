// Runs the import procedure with the first argument parsed as a long.
new GeneXus.Programs.leercfeadendaaimportardedisco().execute(long.Parse(args[0]));
