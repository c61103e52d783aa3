/*
 * Stand-in for ECGalg.dll, the native ECG algorithm library that ECGalgProc imports as
 * "Dependences\AlgLib\ECGalg.dll" (cdecl; VALLEVEX will import it too). That library is outside code
 * and not to be had; this plain one has the same exports and signatures. It is built by
 * ECGalgProc/ECGalgProc.csproj into libECGalg.so, and Mono maps the import onto it through
 * the dllmap in analysis_process.exe.config.
 *
 * Everything it answers is computed from the samples it pulls through the data callback
 * (channel-major: count samples of channel 0, then of channel 1, ...):
 *  - beats: the peak of every run of the first selected lead above a threshold halfway between
 *    the lead's mean and its maximum, at least 200 ms after the previous beat;
 *  - per beat: RR interval (samples since the previous beat), heart rate 60 * fs / RR (0 for the
 *    first beat), label 'N' (the one beat class it knows), quality 0 clean / 1 noisy (peak height
 *    over the mean outside half to twice the beats' average), rhythm class 0 none /
 *    10 bradycardia (HR < 60) / 11 tachycardia (HR > 100), onset (where the run above the threshold
 *    begins, handed as the Q point) and T peak (largest sample from where the fall after that run
 *    ends to halfway to the next beat), so that T less Q is the beat's QT in samples;
 *  - marks: runs of beats of one non-zero rhythm class as uint triples (class, first beat, last
 *    beat), followed by a (0, 0, 0) triple that ends the list.
 *  - variability, when its list is asked for: eight doubles from the values given per beat (RR,
 *    QT or QTc in samples) at the beats' positions: SDNN (standard deviation of the values), SDANN
 *    (standard deviation of the means of each 5-minute segment) and RMSSD (root mean square of
 *    successive differences) in ms, the triangular index (number of values over the count of the
 *    fullest histogram bin of 1/128 s), and the power in ms^2 below 0.003 Hz (ULF), 0.003-0.04
 *    (VLF), 0.04-0.15 (LF) and 0.15-0.4 Hz (HF) of a Lomb periodogram of the values over time on
 *    a grid of 1/2000 Hz.
 * Labels and rhythm classes are the codes of VALLEVEX's model (Annotation and EventType in
 * VALLEVEX/src/VALLEVEX/Data/Enums.cs), which VALLEVEX takes as they come.
 * Filters are Hamming-windowed sinc FIR filters, cut-offs given as fractions of the sampling
 * rate. Arrays handed out are freed by ECGalg_delete_array, filters by ECGalg_delete_filter.
 * An annotation file (ECGalg_rdannot) holds one code byte per sample of the channel, 0 for none
 * and any other value for a pacer spike, and nothing else; it is handed back whole.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

enum { NO_ERROR = 0, ABORT_BY_USER = -1, ILLEGAL_INPUT = -4, ECG_READ_FAILURE = -5, OUT_OF_MEMORY = -6 };

typedef int (*get_data_fn)(void *info, int first_sample, int samples_per_channel, uint16_t *ecg);
typedef void (*progress_fn)(void *info, double percentage);
typedef int (*log_fn)(const char *text);

typedef struct {
    int sfreq, channels, leads_count;
    uint32_t batch, length;
    get_data_fn get_data;
    void *data_info;
    progress_fn progress;
    void *progress_info;
    uint32_t leads[];
} alg;

typedef struct {
    int taps;
    double h[];
} fir;

typedef struct {
    double *hr, *ratio;
    uint8_t *quality, *rhythm;
    uint32_t *marks, mark_count;
} beat_info;

static volatile int cancelled;
static log_fn logger;

static void say(const char *text)
{
    if (logger)
        logger(text);
}

static void *array(size_t n, size_t size)
{
    return calloc(n ? n : 1, size);
}

static void *copy(const void *from, size_t n, size_t size)
{
    void *to = array(n, size);
    if (to && n)
        memcpy(to, from, n * size);
    return to;
}

static double mean_of(const uint16_t *x, uint32_t n)
{
    double sum = 0;
    for (uint32_t i = 0; i < n; i++)
        sum += x[i];
    return n ? sum / n : 0;
}

/* Pulls the whole signal batch by batch and keeps the first selected lead; progress goes to `share` percent. */
static int read_lead(alg *a, uint16_t **lead, double share)
{
    uint16_t *out = array(a->length, sizeof *out), *buf = array((size_t)a->batch * a->channels, sizeof *buf);
    uint32_t first, n;
    int rc = a->leads_count < 1 ? ILLEGAL_INPUT : NO_ERROR;

    if (!out || !buf)
        rc = OUT_OF_MEMORY;
    for (first = 0; first < a->length && rc == NO_ERROR; first += n) {
        n = a->length - first < a->batch ? a->length - first : a->batch;
        if (cancelled)
            rc = ABORT_BY_USER;
        else if (a->get_data(a->data_info, (int)first, (int)n, buf) != 0)
            rc = ECG_READ_FAILURE;
        else {
            memcpy(out + first, buf + (size_t)a->leads[0] * n, n * sizeof *out);
            if (a->progress)
                a->progress(a->progress_info, share * (first + n) / a->length);
        }
    }
    if (rc == NO_ERROR && cancelled)
        rc = ABORT_BY_USER;
    free(buf);
    if (rc != NO_ERROR)
        free(out);
    else
        *lead = out;
    return rc;
}

/* Per beat: peak r, onset q and end j of its run above the threshold. */
static uint32_t find_beats(const alg *a, const uint16_t *x, uint32_t *r, uint32_t *q, uint32_t *j)
{
    uint32_t i, k, n = 0, gap = (uint32_t)a->sfreq / 5;
    uint16_t top = 0;
    double threshold;

    for (i = 0; i < a->length; i++)
        if (x[i] > top)
            top = x[i];
    threshold = (mean_of(x, a->length) + top) / 2;
    for (i = 0; i < a->length; i = k) {
        uint32_t peak = i;
        if (x[i] <= threshold) {
            k = i + 1;
            continue;
        }
        for (k = i; k < a->length && x[k] > threshold; k++)
            if (x[k] > x[peak])
                peak = k;
        if (n == 0 || peak - r[n - 1] >= gap) {
            r[n] = peak;
            q[n] = i;
            j[n] = k;
            n++;
        }
    }
    return n;
}

static void free_info(beat_info *b)
{
    free(b->hr);
    free(b->ratio);
    free(b->quality);
    free(b->rhythm);
    free(b->marks);
}

static int describe(const alg *a, const uint16_t *x, const uint32_t *r, uint32_t n, beat_info *b)
{
    double mean = mean_of(x, a->length), height = 0;
    uint32_t i;

    for (i = 0; i < n; i++) {
        if (r[i] >= a->length)
            return ILLEGAL_INPUT;
        height += (x[r[i]] - mean) / n;
    }
    b->hr = array(n, sizeof *b->hr);
    b->ratio = array(n, sizeof *b->ratio);
    b->quality = array(n, 1);
    b->rhythm = array(n, 1);
    b->marks = array(3 * ((size_t)n + 1), sizeof *b->marks);
    b->mark_count = 0;
    if (!b->hr || !b->ratio || !b->quality || !b->rhythm || !b->marks) {
        free_info(b);
        return OUT_OF_MEMORY;
    }
    for (i = 0; i < n; i++) {
        uint32_t rr = i ? r[i] - r[i - 1] : 0, *mark = b->marks + 3 * b->mark_count;
        b->hr[i] = rr ? 60.0 * a->sfreq / rr : 0;
        b->ratio[i] = height > 0 ? (x[r[i]] - mean) / height : 0;
        b->quality[i] = b->ratio[i] < 0.5 || b->ratio[i] > 2;
        b->rhythm[i] = b->hr[i] == 0 ? 0 : b->hr[i] < 60 ? 10 : b->hr[i] > 100 ? 11 : 0;
        if (b->rhythm[i] && i && b->rhythm[i - 1] == b->rhythm[i])
            mark[-1] = i;
        else if (b->rhythm[i]) {
            mark[0] = b->rhythm[i];
            mark[1] = mark[2] = i;
            b->mark_count++;
        }
    }
    return NO_ERROR;
}

EXPORT int ECGalg_version(const char **version)
{
    *version = "ECGalg stand-in:1\n";
    return NO_ERROR;
}

EXPORT int ECGalg_Ctor(alg **handle, int sfreq, double att_fullscale, int channels, double high_pass_max_frequency,
                       double high_pass_precission, uint32_t batch_size, uint32_t max_detection_length,
                       int use_custom_filter, void *custom_filter, int leads_count, void *leads_enum, double QT_R_min,
                       get_data_fn get_ecg_data, void *info_for_get_data, int leads_for_ecg_selection,
                       const uint32_t *present_ecg_leads, uint32_t leads_names_count, progress_fn status_callback,
                       void *info_for_status_callback, int block_signal)
{
    alg *a;

    if (sfreq <= 0 || channels <= 0 || batch_size == 0 || !get_ecg_data || leads_for_ecg_selection < 0)
        return ILLEGAL_INPUT;
    for (int i = 0; i < leads_for_ecg_selection; i++)
        if (present_ecg_leads[i] >= (uint32_t)channels)
            return ILLEGAL_INPUT;
    a = calloc(1, sizeof *a + (size_t)leads_for_ecg_selection * sizeof(uint32_t));
    if (!a)
        return OUT_OF_MEMORY;
    a->sfreq = sfreq;
    a->channels = channels;
    a->leads_count = leads_for_ecg_selection;
    a->batch = batch_size;
    a->length = max_detection_length;
    a->get_data = get_ecg_data;
    a->data_info = info_for_get_data;
    a->progress = status_callback;
    a->progress_info = info_for_status_callback;
    if (leads_for_ecg_selection)
        memcpy(a->leads, present_ecg_leads, (size_t)leads_for_ecg_selection * sizeof(uint32_t));
    *handle = a;
    return NO_ERROR;
}

EXPORT int ECGalg_init_with_log(log_fn log, int leads_count)
{
    logger = log;
    say("ECGalg stand-in ready");
    return NO_ERROR;
}

EXPORT int ECGalg_Dtor(alg *handle)
{
    free(handle);
    return NO_ERROR;
}

EXPORT int ECGalg_delete_array(void *array)
{
    free(array);
    return NO_ERROR;
}

EXPORT int ECGalg_terminate(void)
{
    logger = NULL;
    return NO_ERROR;
}

EXPORT void ECGalg_cancel(void)
{
    cancelled = 1;
}

EXPORT int ECGalg_analyse_offline(alg *a, const char *annotation_file_name, uint32_t **sinus_positions,
                                  uint32_t **qrs_positions, uint8_t **labels, uint8_t **signal_quality_classification,
                                  double **hr_by_beats, int32_t **lead_fiducials, uint8_t **lead_fiducials_class,
                                  uint8_t **events_classification, uint32_t **mark_type, uint32_t *sinus_count,
                                  uint32_t *qrs_count, uint32_t *mark_type_count, double **hr_vector,
                                  uint8_t **signal_quality_vector_cposp_level,
                                  double **signal_quality_vector_cposp_features,
                                  int *fiducials_leads_count_for_ecg_selection_actual,
                                  uint32_t **fiducials_leads_for_ecg_selection, uint32_t **qj_points,
                                  uint32_t **tj_points)
{
    uint16_t *x;
    uint32_t *r, *q, *j, n, i, s = 0, most;
    beat_info b;
    char line[64];
    int rc, l, leads = a->leads_count;

    cancelled = 0;
    if ((rc = read_lead(a, &x, 100)) != NO_ERROR)
        return rc;
    most = a->length / (a->sfreq / 5 ? a->sfreq / 5 : 1) + 1;
    r = array(most, sizeof *r);
    q = array(most, sizeof *q);
    j = array(most, sizeof *j);
    if (!r || !q || !j)
        rc = OUT_OF_MEMORY;
    else {
        n = find_beats(a, x, r, q, j);
        rc = describe(a, x, r, n, &b);
    }
    if (rc != NO_ERROR) {
        free(x);
        free(r);
        free(q);
        free(j);
        return rc;
    }

    *sinus_positions = array(n, sizeof **sinus_positions);
    *labels = array(n, 1);
    *lead_fiducials = array((size_t)n * leads, sizeof **lead_fiducials);
    *lead_fiducials_class = array((size_t)n * leads, 1);
    *tj_points = array(n, sizeof **tj_points);
    for (i = 0; i < n; i++) {
        uint32_t end = i + 1 < n ? (r[i] + r[i + 1]) / 2 : a->length;
        (*labels)[i] = 'N';
        if (!b.quality[i])
            (*sinus_positions)[s++] = r[i];
        for (l = 0; l < leads; l++) {
            (*lead_fiducials)[(size_t)i * leads + l] = (int32_t)r[i];
            (*lead_fiducials_class)[(size_t)i * leads + l] = 1;
        }
        (*tj_points)[i] = j[i] < a->length ? j[i] : a->length - 1;
        while ((*tj_points)[i] + 1 < end && x[(*tj_points)[i] + 1] < x[(*tj_points)[i]])
            (*tj_points)[i]++;
        for (uint32_t k = (*tj_points)[i]; k < end; k++)
            if (x[k] > x[(*tj_points)[i]])
                (*tj_points)[i] = k;
    }
    *sinus_count = s;
    *qrs_positions = r;
    *qrs_count = n;
    *qj_points = q;
    *signal_quality_classification = b.quality;
    *signal_quality_vector_cposp_level = copy(b.quality, n, 1);
    *signal_quality_vector_cposp_features = b.ratio;
    *hr_by_beats = b.hr;
    *hr_vector = copy(b.hr, n, sizeof *b.hr);
    *events_classification = b.rhythm;
    *mark_type = b.marks;
    *mark_type_count = b.mark_count;
    *fiducials_leads_count_for_ecg_selection_actual = leads;
    *fiducials_leads_for_ecg_selection = copy(a->leads, leads, sizeof *a->leads);
    free(x);
    free(j);
    snprintf(line, sizeof line, "beats %u, marks %u", n, b.mark_count);
    say(line);
    return NO_ERROR;
}

EXPORT int ECGalg_calculate_events(alg *a, uint32_t positions_count, const uint32_t *positions, const uint8_t *labels,
                                   uint32_t fiducials_leads_for_selection_count,
                                   const uint32_t *fiducials_leads_for_ecg_selection, const char *annotation_file_name,
                                   uint8_t **event_classification, uint8_t **signal_quality_vector_cposp_level,
                                   double **signal_quality_vector_cposp_features, double **hr_vector,
                                   uint32_t **mark_type)
{
    uint16_t *x;
    beat_info b;
    int rc;

    cancelled = 0;
    if ((rc = read_lead(a, &x, 100)) != NO_ERROR)
        return rc;
    rc = describe(a, x, positions, positions_count, &b);
    free(x);
    if (rc != NO_ERROR)
        return rc;
    *event_classification = b.rhythm;
    *signal_quality_vector_cposp_level = b.quality;
    *signal_quality_vector_cposp_features = b.ratio;
    *hr_vector = b.hr;
    *mark_type = b.marks;
    return NO_ERROR;
}

EXPORT int ECGalg_test_error_messages(int events_classification_count, int mark_type_count)
{
    char line[96];
    for (int code = NO_ERROR; code >= -8; code--) {
        snprintf(line, sizeof line, "ECGalg code %d (events %d, marks %d)", code, events_classification_count,
                 mark_type_count);
        say(line);
    }
    return NO_ERROR;
}

EXPORT int ECGalg_rdannot(const char *file_name, uint8_t **byte_array, uint32_t used_ids_count, void **used_ids,
                          const char *additional_info, void **pAuxNotes, void **pSubtype, void **pChan, void **pNum,
                          int use_annot_files)
{
    FILE *f = fopen(file_name, "rb");
    long size;
    int result = ECG_READ_FAILURE;

    *byte_array = NULL;
    *used_ids = *pAuxNotes = *pSubtype = *pChan = *pNum = NULL;
    if (f == NULL)
        return ECG_READ_FAILURE;
    if (fseek(f, 0, SEEK_END) == 0 && (size = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0 &&
        (*byte_array = array((size_t)size, 1)) != NULL && fread(*byte_array, 1, (size_t)size, f) == (size_t)size)
        result = NO_ERROR;
    else {
        free(*byte_array);
        *byte_array = NULL;
    }
    fclose(f);
    return result;
}

/* Per beat: class, QJ and TJ times passed through, RR in ms; avr_hr from the RR intervals; no P waves. */
EXPORT int ECGalg_analyse_ST(alg *a, uint32_t qrs_count, const uint32_t *qrs_positions, const uint8_t *classification,
                             const double *qj_times, const double *tj_times, const double *rrs_us,
                             const char *additional_info, uint8_t **class, double **qj, double **tj,
                             double **rr_delay, uint32_t **rr_delay_count, double *avr_hr, uint32_t *pp_count,
                             uint32_t **pp_counts, uint8_t **pp_types)
{
    double sum = 0;
    uint32_t i, m = 0;

    *class = copy(classification, qrs_count, 1);
    *qj = copy(qj_times, qrs_count, sizeof **qj);
    *tj = copy(tj_times, qrs_count, sizeof **tj);
    *rr_delay = array(qrs_count, sizeof **rr_delay);
    *rr_delay_count = copy(&qrs_count, 1, sizeof qrs_count);
    for (i = 0; i < qrs_count; i++) {
        (*rr_delay)[i] = rrs_us[i] / 1000;
        if (rrs_us[i] > 0) {
            sum += rrs_us[i];
            m++;
        }
    }
    *avr_hr = m ? 60e6 * m / sum : 0;
    *pp_count = 0;
    *pp_counts = NULL;
    *pp_types = NULL;
    return NO_ERROR;
}

/* The highest 30 s mean HR, its beat, and the spread of the 30 s means, over the beats whose class is at least `min_class`. */
static void windows(const alg *a, uint32_t n, const uint32_t *r, const uint8_t *cls, uint8_t min_class,
                    uint32_t *starts, uint32_t *count, double *top, double *spread, uint32_t *top_beat)
{
    double low = 0;
    uint32_t i = 0, w = 30 * (uint32_t)a->sfreq;

    *count = 0;
    *top = *spread = 0;
    *top_beat = 0;
    while (i + 1 < n) {
        uint32_t k = i, beats = 0;
        double rr = 0, hr;
        for (; k + 1 < n && r[k + 1] - r[i] < w; k++)
            if (cls[k + 1] >= min_class) {
                rr += r[k + 1] - r[k];
                beats++;
            }
        if (k == i)
            k++;
        if (beats) {
            hr = 60.0 * a->sfreq * beats / rr;
            if (starts)
                starts[*count] = i;
            if (*count == 0 || hr > *top) {
                *top = hr;
                *top_beat = i;
            }
            if (*count == 0 || hr < low)
                low = hr;
            ++*count;
        }
        i = k;
    }
    *spread = *top - low;
}

/* Adds to power[0..3] the ms^2 of the bands below 0.003, 0.04, 0.15 and 0.4 Hz of a Lomb periodogram of y (ms, mean
   removed) at times t (s), on the frequencies k / 2000 Hz, k = 1..800; each beat's cosine and sine go from k to k + 1 by
   one rotation. The sines' squares add up to n less the cosines'. */
static int band_powers(uint32_t n, const double *t, const double *y, double *power)
{
    static const int edge[3] = { 6, 80, 300 };
    double (*sum)[4] = array(800, sizeof *sum), step = n > 1 ? (t[n - 1] - t[0]) / n / 2000 : 0;
    int band = 0;

    if (!sum)
        return OUT_OF_MEMORY;
    for (uint32_t i = 0; i < n; i++) {
        double c1 = cos(2 * M_PI * t[i] / 2000), s1 = sin(2 * M_PI * t[i] / 2000), c = c1, s = s1, next;
        for (int k = 0; k < 800; k++) {
            sum[k][0] += y[i] * c;
            sum[k][1] += y[i] * s;
            sum[k][2] += c * c;
            sum[k][3] += c * s;
            next = c * c1 - s * s1;
            s = s * c1 + c * s1;
            c = next;
        }
    }
    for (int k = 0; k < 800; k++) {
        double *m = sum[k], wt = atan2(2 * m[3], 2 * m[2] - n) / 2, ct = cos(wt), st = sin(wt);
        double cy = ct * m[0] + st * m[1], sy = ct * m[1] - st * m[0];
        double cc = ct * ct * m[2] + 2 * ct * st * m[3] + st * st * (n - m[2]), ss = n - cc;
        /* Twice the periodogram, times the mean spacing, is the one-sided density; times 1/2000 Hz, its share. */
        double p = (cc > 1e-9 * n ? cy * cy / cc : 0) + (ss > 1e-9 * n ? sy * sy / ss : 0);
        while (band < 3 && k + 1 >= edge[band])
            band++;
        power[band] += p * step;
    }
    free(sum);
    return NO_ERROR;
}

/* The histogram bin of 1/128 s that a value (samples) falls in. */
static uint32_t bin_of(const alg *a, int32_t v)
{
    return v > 0 ? (uint32_t)(v * 128.0 / a->sfreq) : 0;
}

/* The eight figures of the header from the values v (samples) at the positions r, as one array. */
static int figures(const alg *a, uint32_t n, const uint32_t *r, const int32_t *v, double **out)
{
    double *f = array(8, sizeof *f), *t = array(n, sizeof *t), *y = array(n, sizeof *y), ms = 1000.0 / a->sfreq;
    double mean = 0, segment = 0, means = 0, squares = 0, m;
    uint32_t i, count = 0, segments = 0, top = 0, last = 0, *bins = NULL, five = 300 * (uint32_t)a->sfreq;
    int rc = OUT_OF_MEMORY;

    if (f && t && y) {
        for (i = 0; i < n; i++) {
            mean += v[i] * ms / n;
            if (bin_of(a, v[i]) > last)
                last = bin_of(a, v[i]);
        }
        bins = array((size_t)last + 1, sizeof *bins);
    }
    if (bins) {
        for (i = 0; i < n; i++) {
            t[i] = (double)r[i] / a->sfreq;
            y[i] = v[i] * ms - mean;
            f[0] += y[i] * y[i] / n;
            if (i)
                f[2] += (y[i] - y[i - 1]) * (y[i] - y[i - 1]) / (n - 1);
            segment += v[i] * ms;
            count++;
            if (i + 1 == n || r[i + 1] / five != r[i] / five) {
                m = segment / count;
                means += m;
                squares += m * m;
                segments++;
                segment = count = 0;
            }
            if (++bins[bin_of(a, v[i])] > top)
                top++;
        }
        f[0] = sqrt(f[0]);
        f[1] = segments ? sqrt(fmax(0, squares / segments - means / segments * (means / segments))) : 0;
        f[2] = sqrt(f[2]);
        f[3] = top ? (double)n / top : 0;
        rc = band_powers(n, t, y, f + 4);
    }
    free(t);
    free(y);
    free(bins);
    if (rc == NO_ERROR)
        *out = f;
    else
        free(f);
    return rc;
}

EXPORT int ECGalg_variability(alg *a, uint32_t qrs_count, const uint32_t *qrs_positions, const uint8_t *qrs_class,
                              const int32_t *qrs_amplitudes, uint8_t is_construct_parameters_list,
                              const char *str_addon_info, uint32_t **num_of_found_sections,
                              uint32_t **indx_start_sections, double *avgHR30sec, double *avgHRmaxdelt,
                              uint32_t *qrs_numMax, uint8_t **symvol_of_period, double *avgHR30sec_f,
                              double *avgHRmaxdelt_f, uint32_t *qrs_numMax_f, void **prop_varia_guideline)
{
    uint32_t sections, unused;

    *indx_start_sections = array(qrs_count, sizeof **indx_start_sections);
    *num_of_found_sections = array(1, sizeof **num_of_found_sections);
    windows(a, qrs_count, qrs_positions, qrs_class, 0, *indx_start_sections, &sections, avgHR30sec, avgHRmaxdelt,
            qrs_numMax);
    windows(a, qrs_count, qrs_positions, qrs_class, 1, NULL, &unused, avgHR30sec_f, avgHRmaxdelt_f, qrs_numMax_f);
    **num_of_found_sections = sections;
    *symvol_of_period = array(sections, 1);
    for (uint32_t i = 0; i < sections; i++)
        (*symvol_of_period)[i] = 'S';
    *prop_varia_guideline = NULL;
    return is_construct_parameters_list ? figures(a, qrs_count, qrs_positions, qrs_amplitudes, (double **)prop_varia_guideline) : NO_ERROR;
}

static void low_pass(double *h, int taps, double f)
{
    double sum = 0;
    for (int i = 0; i < taps; i++) {
        double t = i - (taps - 1) / 2.0, w = taps > 1 ? 0.54 - 0.46 * cos(2 * M_PI * i / (taps - 1)) : 1;
        h[i] = w * (t == 0 ? 2 * f : sin(2 * M_PI * f * t) / (M_PI * t));
        sum += h[i];
    }
    for (int i = 0; i < taps; i++)
        h[i] /= sum;
}

/* Low-pass at f_1, or band-pass from f_1 to f_2 when is_band; count taps. `filter` is not read. */
EXPORT int ECGalg_get_filter(void *filter, uint8_t is_band, double f_1, double f_2, int count, fir **filter_coeff)
{
    fir *c;
    double *high;

    if (count < 1 || f_1 <= 0 || f_1 >= 0.5 || (is_band && (f_2 <= f_1 || f_2 >= 0.5)))
        return ILLEGAL_INPUT;
    c = malloc(sizeof *c + (size_t)count * sizeof(double));
    high = array(count, sizeof *high);
    if (!c || !high) {
        free(c);
        free(high);
        return OUT_OF_MEMORY;
    }
    c->taps = count;
    low_pass(c->h, count, f_1);
    if (is_band) {
        low_pass(high, count, f_2);
        for (int i = 0; i < count; i++)
            c->h[i] = high[i] - c->h[i];
    }
    free(high);
    *filter_coeff = c;
    return NO_ERROR;
}

/* Filters lead `channel` of the channel-major block, mirrored at both ends; the other leads are copied as they are. */
EXPORT int ECGalg_batch_filter(fir *c, int channel, int leads, int samples, const uint16_t *data_in, uint16_t *data_out)
{
    const uint16_t *x = data_in + (size_t)channel * samples;
    uint16_t *y = data_out + (size_t)channel * samples;
    double mean;

    if (!c || channel < 0 || channel >= leads || samples < 0)
        return ILLEGAL_INPUT;
    memcpy(data_out, data_in, (size_t)leads * samples * sizeof *data_in);
    mean = mean_of(x, (uint32_t)samples);
    for (int k = 0; k < samples; k++) {
        double v = mean;
        for (int t = 0; t < c->taps; t++) {
            int at = abs(k + t - c->taps / 2);
            at = at < samples ? at : 2 * (samples - 1) - at;
            v += c->h[t] * (x[at < 0 ? 0 : at >= samples ? samples - 1 : at] - mean);
        }
        y[k] = v < 0 ? 0 : v > 65535 ? 65535 : (uint16_t)lround(v);
    }
    return NO_ERROR;
}

EXPORT int ECGalg_delete_filter(fir *c)
{
    free(c);
    return NO_ERROR;
}
