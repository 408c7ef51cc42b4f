// Stand-in for each of the script runtime's other eight libraries, which can't be had here: built once
// under each library's name, it holds no types.
