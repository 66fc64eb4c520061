extern "C" int genie_opencv_version() { return 1; }
