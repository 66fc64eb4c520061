// Stand-in for OpenCVForUnity's native plug-in: extern "C" entry points that hand each call of the
// C# classes (Mat, Core, Imgproc, Utils) to Debian's OpenCV. Mats are heap cv::Mat headers owned
// by the C# Mat objects. Every call that can fail returns 0 on success and 1 on a cv::Exception,
// whose text genie_cv_last_error() then returns.
#include <opencv2/core.hpp>
#include <opencv2/imgproc.hpp>
#include <algorithm>
#include <cstring>
#include <string>
#include <vector>

using cv::Mat;

static thread_local std::string g_error;

#define GUARD_BEGIN try {
#define GUARD_END                                                                                  \
    }                                                                                              \
    catch (const std::exception& e) {                                                              \
        g_error = e.what();                                                                        \
        return 1;                                                                                  \
    }                                                                                              \
    return 0;

static cv::Scalar sc(const double* v) { return cv::Scalar(v[0], v[1], v[2], v[3]); }
static cv::Mat noMask(const Mat* m) { return m ? *m : Mat(); }

// Copies between a Mat and a flat buffer starting at (row, col), walking the rest of that row and
// then the following rows, as OpenCV's Java bindings do. Returns the number of bytes copied.
static int copyElements(Mat* m, int row, int col, int byteCount, unsigned char* buf, bool toMat)
{
    if (row < 0 || col < 0 || row >= m->rows || col >= m->cols) return 0;
    size_t esz = m->elemSize();
    size_t total = std::min<size_t>((size_t)byteCount, ((size_t)(m->rows - row) * m->cols - col) * esz);
    size_t done = 0;
    if (m->isContinuous()) {
        unsigned char* p = m->ptr(row, col);
        if (toMat) std::memcpy(p, buf, total); else std::memcpy(buf, p, total);
        return (int)total;
    }
    size_t first = std::min(total, (size_t)(m->cols - col) * esz);
    unsigned char* p = m->ptr(row, col);
    if (toMat) std::memcpy(p, buf, first); else std::memcpy(buf, p, first);
    done = first;
    for (int r = row + 1; done < total && r < m->rows; r++) {
        size_t n = std::min(total - done, (size_t)m->cols * esz);
        p = m->ptr(r);
        if (toMat) std::memcpy(p, buf + done, n); else std::memcpy(buf + done, p, n);
        done += n;
    }
    return (int)done;
}

extern "C" {

const char* genie_cv_last_error() { return g_error.c_str(); }

// ---- Mat ----------------------------------------------------------------------------------------

int genie_mat_new(Mat** out) { GUARD_BEGIN *out = new Mat(); GUARD_END }

int genie_mat_new_rct(int rows, int cols, int type, Mat** out)
{
    GUARD_BEGIN *out = new Mat(rows, cols, type); GUARD_END
}

int genie_mat_new_rcts(int rows, int cols, int type, const double* s, Mat** out)
{
    GUARD_BEGIN *out = new Mat(rows, cols, type, sc(s)); GUARD_END
}

int genie_mat_new_roi(Mat* parent, int x, int y, int w, int h, Mat** out)
{
    GUARD_BEGIN *out = new Mat(*parent, cv::Rect(x, y, w, h)); GUARD_END
}

int genie_mat_zeros(int rows, int cols, int type, Mat** out)
{
    GUARD_BEGIN *out = new Mat(Mat::zeros(rows, cols, type)); GUARD_END
}

int genie_mat_ones(int rows, int cols, int type, Mat** out)
{
    GUARD_BEGIN *out = new Mat(Mat::ones(rows, cols, type)); GUARD_END
}

void genie_mat_delete(Mat* m) { delete m; }

int genie_mat_rows(Mat* m) { return m->rows; }
int genie_mat_cols(Mat* m) { return m->cols; }
int genie_mat_type(Mat* m) { return m->type(); }
int genie_mat_channels(Mat* m) { return m->channels(); }

int genie_mat_clone(Mat* m, Mat** out) { GUARD_BEGIN *out = new Mat(m->clone()); GUARD_END }

int genie_mat_copy_to(Mat* m, Mat* dst, Mat* mask)
{
    GUARD_BEGIN
    if (mask) m->copyTo(*dst, *mask); else m->copyTo(*dst);
    GUARD_END
}

int genie_mat_set_to(Mat* m, const double* s, Mat* mask)
{
    GUARD_BEGIN m->setTo(sc(s), noMask(mask)); GUARD_END
}

int genie_mat_convert_to(Mat* m, Mat* dst, int rtype, double alpha, double beta)
{
    GUARD_BEGIN m->convertTo(*dst, rtype, alpha, beta); GUARD_END
}

int genie_mat_reshape(Mat* m, int cn, int rows, Mat** out)
{
    GUARD_BEGIN *out = new Mat(m->reshape(cn, rows)); GUARD_END
}

// Reads the channels of one element as doubles; returns the channel count, 0 when out of range.
int genie_mat_get_doubles(Mat* m, int row, int col, double* out)
{
    if (row < 0 || col < 0 || row >= m->rows || col >= m->cols) return 0;
    int cn = m->channels();
    const unsigned char* p = m->ptr(row, col);
    for (int c = 0; c < cn; c++) {
        switch (m->depth()) {
        case CV_8U: out[c] = ((const unsigned char*)p)[c]; break;
        case CV_8S: out[c] = ((const signed char*)p)[c]; break;
        case CV_16U: out[c] = ((const unsigned short*)p)[c]; break;
        case CV_16S: out[c] = ((const short*)p)[c]; break;
        case CV_32S: out[c] = ((const int*)p)[c]; break;
        case CV_32F: out[c] = ((const float*)p)[c]; break;
        default: out[c] = ((const double*)p)[c]; break;
        }
    }
    return cn;
}

int genie_mat_get_bytes(Mat* m, int row, int col, unsigned char* buf, int byteCount)
{
    return copyElements(m, row, col, byteCount, buf, false);
}

int genie_mat_put_bytes(Mat* m, int row, int col, unsigned char* buf, int byteCount)
{
    return copyElements(m, row, col, byteCount, buf, true);
}

// A column of n elements of the given type filled from a flat buffer (MatOfPoint etc.).
int genie_mat_from_data(int n, int type, const void* data, Mat** out)
{
    GUARD_BEGIN
    Mat* m = new Mat(n, 1, type);
    if (n > 0) std::memcpy(m->data, data, (size_t)n * m->elemSize());
    *out = m;
    GUARD_END
}

// ---- Core ---------------------------------------------------------------------------------------

int genie_core_add(Mat* a, Mat* b, Mat* dst, Mat* mask, int dtype)
{
    GUARD_BEGIN cv::add(*a, *b, *dst, noMask(mask), dtype); GUARD_END
}

int genie_core_subtract_s(Mat* a, const double* s, Mat* dst, Mat* mask, int dtype)
{
    GUARD_BEGIN cv::subtract(*a, sc(s), *dst, noMask(mask), dtype); GUARD_END
}

int genie_core_multiply_s(Mat* a, const double* s, Mat* dst)
{
    GUARD_BEGIN cv::multiply(*a, sc(s), *dst); GUARD_END
}

int genie_core_min_s(Mat* a, const double* s, Mat* dst)
{
    GUARD_BEGIN cv::min(*a, sc(s), *dst); GUARD_END
}

int genie_core_max_s(Mat* a, const double* s, Mat* dst)
{
    GUARD_BEGIN cv::max(*a, sc(s), *dst); GUARD_END
}

int genie_core_add_weighted(Mat* a, double alpha, Mat* b, double beta, double gamma, Mat* dst)
{
    GUARD_BEGIN cv::addWeighted(*a, alpha, *b, beta, gamma, *dst); GUARD_END
}

int genie_core_bitwise_or(Mat* a, Mat* b, Mat* dst) { GUARD_BEGIN cv::bitwise_or(*a, *b, *dst); GUARD_END }

int genie_core_copy_make_border(Mat* src, Mat* dst, int top, int bottom, int left, int right, int borderType,
                                const double* s)
{
    GUARD_BEGIN cv::copyMakeBorder(*src, *dst, top, bottom, left, right, borderType, sc(s)); GUARD_END
}

int genie_core_count_non_zero(Mat* m, int* out) { GUARD_BEGIN *out = cv::countNonZero(*m); GUARD_END }

int genie_core_find_non_zero(Mat* m, Mat* idx) { GUARD_BEGIN cv::findNonZero(*m, *idx); GUARD_END }

int genie_core_flip(Mat* src, Mat* dst, int code) { GUARD_BEGIN cv::flip(*src, *dst, code); GUARD_END }

int genie_core_in_range_s(Mat* src, const double* lo, const double* up, Mat* dst)
{
    GUARD_BEGIN cv::inRange(*src, sc(lo), sc(up), *dst); GUARD_END
}

int genie_core_mean(Mat* m, Mat* mask, double* out)
{
    GUARD_BEGIN
    cv::Scalar s = cv::mean(*m, noMask(mask));
    for (int i = 0; i < 4; i++) out[i] = s[i];
    GUARD_END
}

// Splits into channels; the new headers go to out (room for m->channels() entries).
int genie_core_split(Mat* m, Mat** out)
{
    GUARD_BEGIN
    std::vector<Mat> parts;
    cv::split(*m, parts);
    for (size_t i = 0; i < parts.size(); i++) out[i] = new Mat(parts[i]);
    GUARD_END
}

int genie_core_merge(Mat** mats, int n, Mat* dst)
{
    GUARD_BEGIN
    std::vector<Mat> parts;
    for (int i = 0; i < n; i++) parts.push_back(*mats[i]);
    cv::merge(parts, *dst);
    GUARD_END
}

int genie_core_kmeans(Mat* data, int k, Mat* labels, int ctype, int maxCount, double epsilon, int attempts,
                      int flags, Mat* centers, double* out)
{
    GUARD_BEGIN
    *out = cv::kmeans(*data, k, *labels, cv::TermCriteria(ctype, maxCount, epsilon), attempts, flags, *centers);
    GUARD_END
}

// ---- Imgproc ------------------------------------------------------------------------------------

int genie_imgproc_cvt_color(Mat* src, Mat* dst, int code) { GUARD_BEGIN cv::cvtColor(*src, *dst, code); GUARD_END }

int genie_imgproc_resize(Mat* src, Mat* dst, double w, double h, double fx, double fy, int interpolation)
{
    GUARD_BEGIN cv::resize(*src, *dst, cv::Size((int)w, (int)h), fx, fy, interpolation); GUARD_END
}

int genie_imgproc_threshold(Mat* src, Mat* dst, double thresh, double maxval, int type, double* out)
{
    GUARD_BEGIN *out = cv::threshold(*src, *dst, thresh, maxval, type); GUARD_END
}

int genie_imgproc_gaussian_blur(Mat* src, Mat* dst, double w, double h, double sigmaX)
{
    GUARD_BEGIN cv::GaussianBlur(*src, *dst, cv::Size((int)w, (int)h), sigmaX); GUARD_END
}

int genie_imgproc_median_blur(Mat* src, Mat* dst, int ksize) { GUARD_BEGIN cv::medianBlur(*src, *dst, ksize); GUARD_END }

int genie_imgproc_bilateral_filter(Mat* src, Mat* dst, int d, double sigmaColor, double sigmaSpace)
{
    GUARD_BEGIN cv::bilateralFilter(*src, *dst, d, sigmaColor, sigmaSpace); GUARD_END
}

int genie_imgproc_equalize_hist(Mat* src, Mat* dst) { GUARD_BEGIN cv::equalizeHist(*src, *dst); GUARD_END }

int genie_imgproc_canny(Mat* src, Mat* dst, double t1, double t2, int aperture, int l2)
{
    GUARD_BEGIN cv::Canny(*src, *dst, t1, t2, aperture, l2 != 0); GUARD_END
}

int genie_imgproc_hough_lines_p(Mat* src, Mat* lines, double rho, double theta, int threshold, double minLen,
                                double maxGap)
{
    GUARD_BEGIN cv::HoughLinesP(*src, *lines, rho, theta, threshold, minLen, maxGap); GUARD_END
}

int genie_imgproc_get_structuring_element(int shape, double w, double h, Mat** out)
{
    GUARD_BEGIN *out = new Mat(cv::getStructuringElement(shape, cv::Size((int)w, (int)h))); GUARD_END
}

int genie_imgproc_dilate(Mat* src, Mat* dst, Mat* kernel) { GUARD_BEGIN cv::dilate(*src, *dst, *kernel); GUARD_END }

int genie_imgproc_erode(Mat* src, Mat* dst, Mat* kernel, double ax, double ay, int iterations, int borderType,
                        const double* borderValue)
{
    GUARD_BEGIN
    cv::erode(*src, *dst, *kernel, cv::Point((int)ax, (int)ay), iterations, borderType, sc(borderValue));
    GUARD_END
}

int genie_imgproc_morphology_ex(Mat* src, Mat* dst, int op, Mat* kernel, double ax, double ay, int iterations)
{
    GUARD_BEGIN cv::morphologyEx(*src, *dst, op, *kernel, cv::Point((int)ax, (int)ay), iterations); GUARD_END
}

// rectOut receives x, y, width, height of the filled region's bounding box.
int genie_imgproc_flood_fill(Mat* image, Mat* mask, double sx, double sy, const double* newVal, const double* lo,
                             const double* up, int flags, int* rectOut, int* areaOut)
{
    GUARD_BEGIN
    cv::Rect r;
    *areaOut = cv::floodFill(*image, *mask, cv::Point((int)sx, (int)sy), sc(newVal), &r, sc(lo), sc(up), flags);
    rectOut[0] = r.x; rectOut[1] = r.y; rectOut[2] = r.width; rectOut[3] = r.height;
    GUARD_END
}

int genie_imgproc_fill_poly(Mat* img, Mat** polys, int n, const double* color)
{
    GUARD_BEGIN
    std::vector<Mat> pts;
    for (int i = 0; i < n; i++) pts.push_back(*polys[i]);
    cv::fillPoly(*img, pts, sc(color));
    GUARD_END
}

int genie_imgproc_line(Mat* img, double x1, double y1, double x2, double y2, const double* color, int thickness,
                       int lineType, int shift)
{
    GUARD_BEGIN
    cv::line(*img, cv::Point((int)x1, (int)y1), cv::Point((int)x2, (int)y2), sc(color), thickness, lineType, shift);
    GUARD_END
}

int genie_imgproc_circle(Mat* img, double cx, double cy, int radius, const double* color, int thickness, int lineType,
                         int shift)
{
    GUARD_BEGIN cv::circle(*img, cv::Point((int)cx, (int)cy), radius, sc(color), thickness, lineType, shift); GUARD_END
}

int genie_imgproc_rectangle(Mat* img, double x1, double y1, double x2, double y2, const double* color, int thickness)
{
    GUARD_BEGIN
    cv::rectangle(*img, cv::Point((int)x1, (int)y1), cv::Point((int)x2, (int)y2), sc(color), thickness);
    GUARD_END
}

int genie_imgproc_calc_hist(Mat** images, int n, Mat* channels, Mat* mask, Mat* hist, Mat* histSize, Mat* ranges)
{
    GUARD_BEGIN
    std::vector<Mat> imgs;
    for (int i = 0; i < n; i++) imgs.push_back(*images[i]);
    std::vector<int> ch(channels->begin<int>(), channels->end<int>());
    std::vector<int> sizes(histSize->begin<int>(), histSize->end<int>());
    std::vector<float> rng(ranges->begin<float>(), ranges->end<float>());
    cv::calcHist(imgs, ch, noMask(mask), *hist, sizes, rng, false);
    GUARD_END
}

int genie_imgproc_get_perspective_transform(Mat* src, Mat* dst, Mat** out)
{
    GUARD_BEGIN *out = new Mat(cv::getPerspectiveTransform(*src, *dst)); GUARD_END
}

int genie_imgproc_warp_perspective(Mat* src, Mat* dst, Mat* m, double w, double h)
{
    GUARD_BEGIN cv::warpPerspective(*src, *dst, *m, cv::Size((int)w, (int)h)); GUARD_END
}

// ---- Utils --------------------------------------------------------------------------------------

// rgba: width*height RGBA pixels, bottom row first (Unity). The Mat (same size, 8UC1/3/4, top row
// first) receives them flipped vertically; 1 channel means grey.
int genie_utils_rgba_to_mat(const unsigned char* rgba, int width, int height, Mat* dst)
{
    GUARD_BEGIN
    Mat src(height, width, CV_8UC4, (void*)rgba);
    Mat flipped;
    cv::flip(src, flipped, 0);
    switch (dst->channels()) {
    case 4: flipped.copyTo(*dst); break;
    case 3: cv::cvtColor(flipped, *dst, cv::COLOR_RGBA2RGB); break;
    default: cv::cvtColor(flipped, *dst, cv::COLOR_RGBA2GRAY); break;
    }
    GUARD_END
}

// The reverse: the Mat's pixels as RGBA, bottom row first; grey gives R=G=B and A=255.
int genie_utils_mat_to_rgba(Mat* src, unsigned char* rgba, int width, int height)
{
    GUARD_BEGIN
    Mat dst(height, width, CV_8UC4, rgba);
    Mat tmp;
    switch (src->channels()) {
    case 4: tmp = *src; break;
    case 3: cv::cvtColor(*src, tmp, cv::COLOR_RGB2RGBA); break;
    default: cv::cvtColor(*src, tmp, cv::COLOR_GRAY2RGBA); break;
    }
    cv::flip(tmp, dst, 0);
    GUARD_END
}

}
