// Galbenia.Web: the default skin needs no script of its own.
