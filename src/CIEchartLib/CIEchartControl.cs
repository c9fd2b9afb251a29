/*
 * Draws an interactive CIE 1931 chromaticity chart inside a WinForms user control. The coloured
 * shape is rendered pixel by pixel from tabulated edge data, and overlays (edges, vectors, gamut
 * triangle, Planckian locus, axes, wavelength ticks) are composed on top; the result becomes the
 * control's BackgroundImage. RepaintGraph works in two stages linked by flagRedrawbmpDiagram: it
 * rebuilds the costly base bitmap only when that flag is set, as after a resize, a zoom or a
 * colour change, and otherwise only recomposes the layers. The drawing and hit-test routines share
 * the visible chart window (GraphData_*) and the pixel rectangle (Graph_*) to map chart x,y to
 * pixels and back. Markers are 4x4 child Label controls kept in step with a parallel position
 * array, and the mouse handlers drive zooming (drag or wheel), measuring (ControlKeyPressed plus
 * clicks) and the cursor crosshair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using LockBitmapLib;
using System.Threading;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Linq;

namespace CIEchartLib
{
    /// <summary>
    /// Graphic CIE 1931 chart user control class
    /// </summary>
    [ToolboxBitmap(typeof(CIEchartCtrl), "logo_CIEchart")]
    public class CIEchartCtrl : UserControl
    {
        #region Enums

        /// <summary>
        /// Defines different border styles
        /// </summary>
        public enum eBorderStyle
        {
            None = 0,
            Solid = 1
        }

        /// <summary>
        /// Defines the position of the text color box
        /// </summary>
        public enum eLegendPosition
        {
            /// <summary>
            /// RIGHT is the starting value of LegendPosition, and MouseMove switches between the
            /// two values whenever the cursor reaches the readout box.
            /// </summary>
            LEFT = 0,
            RIGHT = 1
        }

        #endregion

        #region Constants, properties and variables

        /// <summary>
        /// Wavelength values from 380 to 699 in steps of 1, so index k stands for 380 + k. The
        /// other ...Diag tables are indexed in parallel with this one: wlDiag[k] is the label
        /// Plot_Wavelengths prints, and it is the value GetWavelength interpolates between.
        /// </summary>
        private static readonly System.Single[] wlDiag = { 380, 381, 382, 383, 384, 385, 386, 387, 388, 389, 390, 391, 392, 393, 394, 395, 396, 397, 398, 399, 400, 401, 402, 403, 404, 405, 406, 407, 408, 409, 410, 411, 412, 413, 414, 415, 416, 417, 418, 419, 420, 421, 422, 423, 424, 425, 426, 427, 428, 429, 430, 431, 432, 433, 434, 435, 436, 437, 438, 439, 440, 441, 442, 443, 444, 445, 446, 447, 448, 449, 450, 451, 452, 453, 454, 455, 456, 457, 458, 459, 460, 461, 462, 463, 464, 465, 466, 467, 468, 469, 470, 471, 472, 473, 474, 475, 476, 477, 478, 479, 480, 481, 482, 483, 484, 485, 486, 487, 488, 489, 490, 491, 492, 493, 494, 495, 496, 497, 498, 499, 500, 501, 502, 503, 504, 505, 506, 507, 508, 509, 510, 511, 512, 513, 514, 515, 516, 517, 518, 519, 520, 521, 522, 523, 524, 525, 526, 527, 528, 529, 530, 531, 532, 533, 534, 535, 536, 537, 538, 539, 540, 541, 542, 543, 544, 545, 546, 547, 548, 549, 550, 551, 552, 553, 554, 555, 556, 557, 558, 559, 560, 561, 562, 563, 564, 565, 566, 567, 568, 569, 570, 571, 572, 573, 574, 575, 576, 577, 578, 579, 580, 581, 582, 583, 584, 585, 586, 587, 588, 589, 590, 591, 592, 593, 594, 595, 596, 597, 598, 599, 600, 601, 602, 603, 604, 605, 606, 607, 608, 609, 610, 611, 612, 613, 614, 615, 616, 617, 618, 619, 620, 621, 622, 623, 624, 625, 626, 627, 628, 629, 630, 631, 632, 633, 634, 635, 636, 637, 638, 639, 640, 641, 642, 643, 644, 645, 646, 647, 648, 649, 650, 651, 652, 653, 654, 655, 656, 657, 658, 659, 660, 661, 662, 663, 664, 665, 666, 667, 668, 669, 670, 671, 672, 673, 674, 675, 676, 677, 678, 679, 680, 681, 682, 683, 684, 685, 686, 687, 688, 689, 690, 691, 692, 693, 694, 695, 696, 697, 698, 699 };
        /// <summary>
        /// x coordinate of each point on the chart's curved edge. Plot_ChartEdges joins consecutive
        /// points and closes the shape back to index 0. GetPurity and GetCoorOnDiagram intersect
        /// rays with the segment from k to k+1, and the last entry equals xMaxDiag.
        /// </summary>
        private static readonly System.Single[] xDiag = { (float)0.174112, (float)0.174088, (float)0.174073, (float)0.174057, (float)0.174036, (float)0.174008, (float)0.173972, (float)0.173932, (float)0.173889, (float)0.173845, (float)0.173801, (float)0.173754, (float)0.173705, (float)0.173655, (float)0.173606, (float)0.17356, (float)0.173514, (float)0.173468, (float)0.173424, (float)0.17338, (float)0.173337, (float)0.173291, (float)0.173238, (float)0.173174, (float)0.173101, (float)0.173021, (float)0.172934, (float)0.172843, (float)0.172751, (float)0.172662, (float)0.172577, (float)0.172489, (float)0.172396, (float)0.172296, (float)0.172192, (float)0.172087, (float)0.171982, (float)0.171871, (float)0.171741, (float)0.171587, (float)0.171407, (float)0.171206, (float)0.170993, (float)0.170771, (float)0.170541, (float)0.170301, (float)0.17005, (float)0.169786, (float)0.169505, (float)0.169203, (float)0.168878, (float)0.168525, (float)0.168146, (float)0.167746, (float)0.167328, (float)0.166895, (float)0.166446, (float)0.165977, (float)0.165483, (float)0.164963, (float)0.164412, (float)0.163828, (float)0.16321, (float)0.162552, (float)0.161851, (float)0.161105, (float)0.16031, (float)0.159466, (float)0.158573, (float)0.157631, (float)0.156641, (float)0.155605, (float)0.154525, (float)0.153397, (float)0.152219, (float)0.150985, (float)0.149691, (float)0.148337, (float)0.146928, (float)0.145468, (float)0.14396, (float)0.142405, (float)0.140796, (float)0.139121, (float)0.137364, (float)0.135503, (float)0.133509, (float)0.131371, (float)0.129086, (float)0.126662, (float)0.124118, (float)0.121469, (float)0.118701, (float)0.115807, (float)0.112776, (float)0.109594, (float)0.106261, (float)0.102776, (float)0.099128, (float)0.095304, (float)0.091294, (float)0.087082, (float)0.08268, (float)0.078116, (float)0.073437, (float)0.068706, (float)0.063993, (float)0.059316, (float)0.054667, (float)0.050031, (float)0.045391, (float)0.040757, (float)0.036195, (float)0.031756, (float)0.027494, (float)0.02346, (float)0.019705, (float)0.016268, (float)0.013183, (float)0.010476, (float)0.008168, (float)0.006285, (float)0.004875, (float)0.003982, (float)0.003636, (float)0.003859, (float)0.004646, (float)0.006011, (float)0.007988, (float)0.010603, (float)0.01387, (float)0.017766, (float)0.022244, (float)0.027273, (float)0.03282, (float)0.038852, (float)0.045328, (float)0.052177, (float)0.059326, (float)0.066716, (float)0.074302, (float)0.082053, (float)0.089942, (float)0.09794, (float)0.106021, (float)0.114161, (float)0.122347, (float)0.130546, (float)0.138702, (float)0.146773, (float)0.154722, (float)0.162535, (float)0.170237, (float)0.17785, (float)0.185391, (float)0.192876, (float)0.200309, (float)0.20769, (float)0.21503, (float)0.222337, (float)0.22962, (float)0.236885, (float)0.244133, (float)0.251363, (float)0.258578, (float)0.265775, (float)0.272958, (float)0.280129, (float)0.287292, (float)0.29445, (float)0.301604, (float)0.30876, (float)0.315914, (float)0.323066, (float)0.330216, (float)0.337363, (float)0.344513, (float)0.351664, (float)0.358814, (float)0.365959, (float)0.373102, (float)0.380244, (float)0.387379, (float)0.394507, (float)0.401626, (float)0.408736, (float)0.415836, (float)0.422921, (float)0.429989, (float)0.437036, (float)0.444062, (float)0.451065, (float)0.458041, (float)0.464986, (float)0.471899, (float)0.478775, (float)0.485612, (float)0.492405, (float)0.499151, (float)0.505845, (float)0.512486, (float)0.519073, (float)0.5256, (float)0.532066, (float)0.538463, (float)0.544787, (float)0.551031, (float)0.557193, (float)0.563269, (float)0.569257, (float)0.575151, (float)0.580953, (float)0.58665, (float)0.592225, (float)0.597658, (float)0.602933, (float)0.608035, (float)0.612977, (float)0.617779, (float)0.622459, (float)0.627037, (float)0.631521, (float)0.6359, (float)0.640156, (float)0.644273, (float)0.648233, (float)0.652028, (float)0.655669, (float)0.659166, (float)0.662528, (float)0.665764, (float)0.668874, (float)0.671859, (float)0.67472, (float)0.677459, (float)0.680079, (float)0.682582, (float)0.684971, (float)0.68725, (float)0.689426, (float)0.691504, (float)0.69349, (float)0.695389, (float)0.697206, (float)0.698944, (float)0.700606, (float)0.702193, (float)0.703709, (float)0.705163, (float)0.706563, (float)0.707918, (float)0.709231, (float)0.7105, (float)0.711724, (float)0.712901, (float)0.714032, (float)0.715117, (float)0.716159, (float)0.717159, (float)0.718116, (float)0.719033, (float)0.719912, (float)0.720753, (float)0.721555, (float)0.722315, (float)0.723032, (float)0.723702, (float)0.724328, (float)0.724914, (float)0.725467, (float)0.725992, (float)0.726495, (float)0.726975, (float)0.727432, (float)0.727864, (float)0.728272, (float)0.728656, (float)0.72902, (float)0.729361, (float)0.729678, (float)0.729969, (float)0.730234, (float)0.730474, (float)0.730693, (float)0.730896, (float)0.731089, (float)0.73128, (float)0.731467, (float)0.73165, (float)0.731826, (float)0.731993, (float)0.73215, (float)0.7323, (float)0.732443, (float)0.732581, (float)0.732719, (float)0.732859, (float)0.733, (float)0.733142, (float)0.733281, (float)0.733417, (float)0.733551, (float)0.733683, (float)0.733813, (float)0.733936, (float)0.734047, (float)0.734143, (float)0.734221, (float)0.734286, (float)0.734341, (float)0.73439, (float)0.734438, (float)0.734482, (float)0.734523, (float)0.73456, (float)0.734592, (float)0.734621, (float)0.734649, (float)0.734673, (float)0.73469 };
        /// <summary>
        /// y coordinate paired with xDiag. The smallest entry (0.004774) and the largest (0.83409)
        /// are copied into yMinDiag and yMaxDiag, which bound the rows RepaintGraph hands to
        /// CalculateDiagram. The last entry, 0.26531, is the threshold that IsCoorOnDiagram and
        /// GetCoorOnDiagram use for the bottom gap.
        /// </summary>
        private static readonly System.Single[] yDiag = { (float)0.004964, (float)0.004964, (float)0.004973, (float)0.004982, (float)0.004986, (float)0.004981, (float)0.004964, (float)0.004943, (float)0.004926, (float)0.004916, (float)0.004915, (float)0.004925, (float)0.004937, (float)0.004944, (float)0.00494, (float)0.004923, (float)0.004895, (float)0.004865, (float)0.004836, (float)0.004813, (float)0.004797, (float)0.004786, (float)0.004779, (float)0.004775, (float)0.004774, (float)0.004775, (float)0.004781, (float)0.004791, (float)0.004799, (float)0.004802, (float)0.004799, (float)0.004795, (float)0.004796, (float)0.004803, (float)0.004815, (float)0.004833, (float)0.004855, (float)0.004889, (float)0.004939, (float)0.00501, (float)0.005102, (float)0.005211, (float)0.005334, (float)0.00547, (float)0.005621, (float)0.005789, (float)0.005974, (float)0.006177, (float)0.006398, (float)0.006639, (float)0.0069, (float)0.007184, (float)0.007491, (float)0.007821, (float)0.008175, (float)0.008556, (float)0.008964, (float)0.009402, (float)0.009865, (float)0.010351, (float)0.010858, (float)0.011385, (float)0.011937, (float)0.01252, (float)0.013137, (float)0.013793, (float)0.014491, (float)0.015232, (float)0.016015, (float)0.01684, (float)0.017705, (float)0.018609, (float)0.019556, (float)0.020554, (float)0.021612, (float)0.02274, (float)0.02395, (float)0.025247, (float)0.026635, (float)0.028118, (float)0.029703, (float)0.031394, (float)0.033213, (float)0.035201, (float)0.037403, (float)0.039879, (float)0.042692, (float)0.045876, (float)0.04945, (float)0.053426, (float)0.057803, (float)0.062588, (float)0.06783, (float)0.073581, (float)0.079896, (float)0.086843, (float)0.094486, (float)0.102864, (float)0.112007, (float)0.121945, (float)0.132702, (float)0.144317, (float)0.156866, (float)0.17042, (float)0.185032, (float)0.200723, (float)0.217468, (float)0.235254, (float)0.254096, (float)0.274002, (float)0.294976, (float)0.316981, (float)0.3399, (float)0.363598, (float)0.387921, (float)0.412703, (float)0.437756, (float)0.462955, (float)0.488207, (float)0.513404, (float)0.538423, (float)0.563068, (float)0.587116, (float)0.610447, (float)0.633011, (float)0.654823, (float)0.675898, (float)0.69612, (float)0.715342, (float)0.733413, (float)0.750186, (float)0.765612, (float)0.77963, (float)0.792104, (float)0.802926, (float)0.812016, (float)0.819391, (float)0.825164, (float)0.829426, (float)0.832274, (float)0.833803, (float)0.83409, (float)0.833289, (float)0.831593, (float)0.829178, (float)0.826207, (float)0.82277, (float)0.818928, (float)0.814774, (float)0.810395, (float)0.805864, (float)0.801238, (float)0.796519, (float)0.791687, (float)0.786728, (float)0.781629, (float)0.776399, (float)0.771055, (float)0.765595, (float)0.76002, (float)0.754329, (float)0.748524, (float)0.742614, (float)0.736606, (float)0.730507, (float)0.724324, (float)0.718062, (float)0.711725, (float)0.705316, (float)0.698842, (float)0.692308, (float)0.685712, (float)0.679063, (float)0.672367, (float)0.665628, (float)0.658848, (float)0.652028, (float)0.645172, (float)0.638287, (float)0.631379, (float)0.624451, (float)0.617502, (float)0.610542, (float)0.603571, (float)0.596592, (float)0.589607, (float)0.582618, (float)0.575631, (float)0.568649, (float)0.561676, (float)0.554714, (float)0.547766, (float)0.540837, (float)0.53393, (float)0.527051, (float)0.520202, (float)0.513389, (float)0.506615, (float)0.499887, (float)0.493211, (float)0.486591, (float)0.480029, (float)0.473527, (float)0.467091, (float)0.460725, (float)0.454434, (float)0.448225, (float)0.442099, (float)0.436058, (float)0.430102, (float)0.424232, (float)0.418447, (float)0.412758, (float)0.40719, (float)0.401762, (float)0.396497, (float)0.391409, (float)0.386486, (float)0.381706, (float)0.377047, (float)0.372491, (float)0.368026, (float)0.363665, (float)0.359428, (float)0.355331, (float)0.351395, (float)0.347628, (float)0.344018, (float)0.340553, (float)0.337221, (float)0.334011, (float)0.330919, (float)0.327947, (float)0.325095, (float)0.322362, (float)0.319747, (float)0.317249, (float)0.314863, (float)0.312586, (float)0.310414, (float)0.308342, (float)0.306366, (float)0.304479, (float)0.302675, (float)0.30095, (float)0.299301, (float)0.297725, (float)0.296217, (float)0.29477, (float)0.293376, (float)0.292027, (float)0.290719, (float)0.289453, (float)0.288232, (float)0.287057, (float)0.285929, (float)0.284845, (float)0.283804, (float)0.282806, (float)0.28185, (float)0.280935, (float)0.280058, (float)0.279219, (float)0.27842, (float)0.277662, (float)0.276948, (float)0.276282, (float)0.27566, (float)0.275078, (float)0.27453, (float)0.274008, (float)0.273505, (float)0.273025, (float)0.272568, (float)0.272136, (float)0.271728, (float)0.271344, (float)0.27098, (float)0.270639, (float)0.270322, (float)0.270031, (float)0.269766, (float)0.269526, (float)0.269307, (float)0.269104, (float)0.268911, (float)0.26872, (float)0.268533, (float)0.26835, (float)0.268174, (float)0.268007, (float)0.26785, (float)0.2677, (float)0.267557, (float)0.267419, (float)0.267281, (float)0.267141, (float)0.267, (float)0.266858, (float)0.266719, (float)0.266583, (float)0.266449, (float)0.266317, (float)0.266187, (float)0.266064, (float)0.265953, (float)0.265857, (float)0.265779, (float)0.265714, (float)0.265659, (float)0.26561, (float)0.265562, (float)0.265518, (float)0.265477, (float)0.26544, (float)0.265408, (float)0.265379, (float)0.265351, (float)0.265327, (float)0.26531 };
        /// <summary>
        /// Angle in radians of each edge point as seen from the centre (0.33333334, 0.33333334),
        /// with π added left of the centre, exactly as IsCoorOnDiagram computes it. The values
        /// decrease along the table from 4.26091 to -0.16789, which is why the search loops test
        /// aDiag[k] &gt; Fi &gt; aDiag[k+1]. Angles outside that span belong to the straight
        /// closing segment.
        /// </summary>
        private static readonly System.Single[] aDiag = { (float)4.26091, (float)4.26085, (float)4.2608, (float)4.26075, (float)4.26069, (float)4.26063, (float)4.26056, (float)4.26049, (float)4.2604, (float)4.26031, (float)4.2602, (float)4.26007, (float)4.25994, (float)4.2598, (float)4.25969, (float)4.2596, (float)4.25952, (float)4.25944, (float)4.25936, (float)4.25928, (float)4.2592, (float)4.2591, (float)4.25898, (float)4.25882, (float)4.25864, (float)4.25845, (float)4.25823, (float)4.25799, (float)4.25775, (float)4.25753, (float)4.25733, (float)4.25712, (float)4.25689, (float)4.25663, (float)4.25636, (float)4.25608, (float)4.2558, (float)4.25549, (float)4.25511, (float)4.25464, (float)4.25409, (float)4.25347, (float)4.2528, (float)4.25209, (float)4.25134, (float)4.25055, (float)4.24971, (float)4.24882, (float)4.24786, (float)4.24683, (float)4.24571, (float)4.2445, (float)4.24319, (float)4.24181, (float)4.24035, (float)4.23882, (float)4.23721, (float)4.23552, (float)4.23373, (float)4.23185, (float)4.22986, (float)4.22777, (float)4.22556, (float)4.22321, (float)4.2207, (float)4.21804, (float)4.2152, (float)4.21218, (float)4.20898, (float)4.2056, (float)4.20204, (float)4.19832, (float)4.19443, (float)4.19034, (float)4.18605, (float)4.18151, (float)4.17671, (float)4.17162, (float)4.16627, (float)4.16064, (float)4.15473, (float)4.14853, (float)4.14199, (float)4.13501, (float)4.12748, (float)4.11923, (float)4.11008, (float)4.09993, (float)4.08871, (float)4.07638, (float)4.06295, (float)4.0484, (float)4.03255, (float)4.01523, (float)3.99625, (float)3.97534, (float)3.95226, (float)3.9268, (float)3.89873, (float)3.86778, (float)3.83372, (float)3.79625, (float)3.75502, (float)3.70972, (float)3.66013, (float)3.60614, (float)3.54784, (float)3.48532, (float)3.41863, (float)3.34804, (float)3.27402, (float)3.19743, (float)3.1195, (float)3.04157, (float)2.96497, (float)2.89085, (float)2.82019, (float)2.75351, (float)2.69103, (float)2.63283, (float)2.57889, (float)2.52923, (float)2.48375, (float)2.44212, (float)2.40386, (float)2.36846, (float)2.33552, (float)2.30485, (float)2.27626, (float)2.24959, (float)2.22469, (float)2.20138, (float)2.17954, (float)2.15912, (float)2.14007, (float)2.12231, (float)2.10571, (float)2.09011, (float)2.07543, (float)2.06156, (float)2.04841, (float)2.03588, (float)2.02385, (float)2.01215, (float)2.00064, (float)1.98922, (float)1.97781, (float)1.96639, (float)1.95498, (float)1.94357, (float)1.93218, (float)1.9208, (float)1.90936, (float)1.89784, (float)1.8862, (float)1.87442, (float)1.86247, (float)1.85032, (float)1.83794, (float)1.82529, (float)1.81234, (float)1.79905, (float)1.78538, (float)1.77133, (float)1.75684, (float)1.74189, (float)1.72646, (float)1.71049, (float)1.69394, (float)1.67678, (float)1.65896, (float)1.64042, (float)1.62114, (float)1.60107, (float)1.58018, (float)1.55842, (float)1.53573, (float)1.51208, (float)1.48743, (float)1.46177, (float)1.43503, (float)1.40719, (float)1.37825, (float)1.34818, (float)1.31698, (float)1.28464, (float)1.25119, (float)1.21664, (float)1.18106, (float)1.14449, (float)1.10701, (float)1.06869, (float)1.02965, (float)0.99, (float)0.94988, (float)0.90942, (float)0.86879, (float)0.82813, (float)0.78761, (float)0.74741, (float)0.70765, (float)0.66849, (float)0.63003, (float)0.59241, (float)0.55574, (float)0.52011, (float)0.48561, (float)0.45228, (float)0.42015, (float)0.38924, (float)0.35956, (float)0.33108, (float)0.30383, (float)0.2779, (float)0.25332, (float)0.23014, (float)0.20835, (float)0.18783, (float)0.16845, (float)0.15006, (float)0.13254, (float)0.11582, (float)0.09991, (float)0.08484, (float)0.07063, (float)0.05729, (float)0.04482, (float)0.03314, (float)0.02215, (float)0.01181, (float)0.00204, (float)-0.0072, (float)-0.01591, (float)-0.02413, (float)-0.03187, (float)-0.03916, (float)-0.04602, (float)-0.05248, (float)-0.05856, (float)-0.06427, (float)-0.06966, (float)-0.07474, (float)-0.07953, (float)-0.08406, (float)-0.08834, (float)-0.0924, (float)-0.09624, (float)-0.09988, (float)-0.10334, (float)-0.10665, (float)-0.10983, (float)-0.11288, (float)-0.11582, (float)-0.11863, (float)-0.12132, (float)-0.12388, (float)-0.12633, (float)-0.12866, (float)-0.13089, (float)-0.13301, (float)-0.13503, (float)-0.13695, (float)-0.13878, (float)-0.14052, (float)-0.14216, (float)-0.14369, (float)-0.14512, (float)-0.14645, (float)-0.14769, (float)-0.14885, (float)-0.14995, (float)-0.15101, (float)-0.15202, (float)-0.15298, (float)-0.15389, (float)-0.15474, (float)-0.15554, (float)-0.1563, (float)-0.15701, (float)-0.15766, (float)-0.15826, (float)-0.15881, (float)-0.15931, (float)-0.15976, (float)-0.16017, (float)-0.16057, (float)-0.16096, (float)-0.16135, (float)-0.16172, (float)-0.16208, (float)-0.16242, (float)-0.16274, (float)-0.16305, (float)-0.16334, (float)-0.16362, (float)-0.1639, (float)-0.16419, (float)-0.16447, (float)-0.16476, (float)-0.16504, (float)-0.16532, (float)-0.16559, (float)-0.16586, (float)-0.16612, (float)-0.16637, (float)-0.16659, (float)-0.16679, (float)-0.16694, (float)-0.16707, (float)-0.16719, (float)-0.16728, (float)-0.16738, (float)-0.16747, (float)-0.16755, (float)-0.16763, (float)-0.16769, (float)-0.16775, (float)-0.16781, (float)-0.16785, (float)-0.16789 };
        /// <summary>
        /// Distance from the same centre to each edge point. IsCoorOnDiagram and GetCoorOnDiagram
        /// interpolate this radius at a point's angle and treat the point as inside when its own
        /// distance is not larger.
        /// </summary>
        private static readonly System.Single[] rDiag = { (float)0.36494, (float)0.36495, (float)0.36494, (float)0.36494, (float)0.36495, (float)0.36497, (float)0.365, (float)0.36503, (float)0.36507, (float)0.3651, (float)0.36512, (float)0.36513, (float)0.36514, (float)0.36515, (float)0.36518, (float)0.36521, (float)0.36526, (float)0.36531, (float)0.36535, (float)0.36539, (float)0.36542, (float)0.36545, (float)0.36548, (float)0.36552, (float)0.36555, (float)0.36558, (float)0.36562, (float)0.36565, (float)0.36568, (float)0.36572, (float)0.36576, (float)0.3658, (float)0.36584, (float)0.36588, (float)0.36591, (float)0.36594, (float)0.36597, (float)0.36599, (float)0.366, (float)0.366, (float)0.366, (float)0.36599, (float)0.36598, (float)0.36595, (float)0.36592, (float)0.36588, (float)0.36582, (float)0.36576, (float)0.36569, (float)0.36561, (float)0.36552, (float)0.36542, (float)0.36532, (float)0.36521, (float)0.36508, (float)0.36494, (float)0.36478, (float)0.36461, (float)0.36442, (float)0.36423, (float)0.36404, (float)0.36384, (float)0.36364, (float)0.36344, (float)0.36322, (float)0.363, (float)0.36276, (float)0.36252, (float)0.36226, (float)0.36199, (float)0.36172, (float)0.36144, (float)0.36115, (float)0.36084, (float)0.36052, (float)0.36017, (float)0.35978, (float)0.35936, (float)0.3589, (float)0.3584, (float)0.35785, (float)0.35724, (float)0.35657, (float)0.35581, (float)0.35493, (float)0.35391, (float)0.35271, (float)0.35131, (float)0.34972, (float)0.34794, (float)0.34596, (float)0.34379, (float)0.34141, (float)0.33881, (float)0.33597, (float)0.33289, (float)0.32956, (float)0.326, (float)0.32224, (float)0.31834, (float)0.31438, (float)0.31043, (float)0.30654, (float)0.30278, (float)0.29923, (float)0.296, (float)0.2932, (float)0.29104, (float)0.28971, (float)0.28945, (float)0.29049, (float)0.29303, (float)0.29721, (float)0.30309, (float)0.31067, (float)0.31988, (float)0.33056, (float)0.34254, (float)0.35564, (float)0.36968, (float)0.38444, (float)0.39967, (float)0.41508, (float)0.43042, (float)0.44554, (float)0.46034, (float)0.47475, (float)0.48862, (float)0.50178, (float)0.51402, (float)0.52519, (float)0.53521, (float)0.54402, (float)0.55149, (float)0.55752, (float)0.56201, (float)0.56498, (float)0.56652, (float)0.56673, (float)0.56571, (float)0.56353, (float)0.56027, (float)0.55605, (float)0.55107, (float)0.54547, (float)0.53941, (float)0.53298, (float)0.52624, (float)0.51929, (float)0.51224, (float)0.50516, (float)0.4981, (float)0.49106, (float)0.48401, (float)0.47692, (float)0.46978, (float)0.4626, (float)0.4554, (float)0.44816, (float)0.44089, (float)0.43358, (float)0.42625, (float)0.41889, (float)0.41152, (float)0.40415, (float)0.39678, (float)0.38944, (float)0.38211, (float)0.37482, (float)0.36757, (float)0.36037, (float)0.35323, (float)0.34617, (float)0.33919, (float)0.33231, (float)0.32554, (float)0.31889, (float)0.31238, (float)0.30602, (float)0.29983, (float)0.29382, (float)0.28801, (float)0.28243, (float)0.27708, (float)0.27197, (float)0.26714, (float)0.26258, (float)0.25833, (float)0.25439, (float)0.25079, (float)0.24753, (float)0.24463, (float)0.24209, (float)0.23994, (float)0.23817, (float)0.2368, (float)0.23582, (float)0.23522, (float)0.23502, (float)0.2352, (float)0.23576, (float)0.23668, (float)0.23795, (float)0.23955, (float)0.24147, (float)0.24368, (float)0.24616, (float)0.24888, (float)0.25184, (float)0.255, (float)0.25834, (float)0.26184, (float)0.26548, (float)0.26922, (float)0.27304, (float)0.2769, (float)0.28077, (float)0.28465, (float)0.28853, (float)0.29241, (float)0.2963, (float)0.3002, (float)0.30408, (float)0.30793, (float)0.31172, (float)0.31542, (float)0.31902, (float)0.32251, (float)0.32591, (float)0.32922, (float)0.33243, (float)0.33555, (float)0.33857, (float)0.34149, (float)0.3443, (float)0.34701, (float)0.34962, (float)0.35212, (float)0.35452, (float)0.35683, (float)0.35904, (float)0.36116, (float)0.3632, (float)0.36516, (float)0.36704, (float)0.36885, (float)0.37057, (float)0.37223, (float)0.37382, (float)0.37536, (float)0.37686, (float)0.37831, (float)0.37971, (float)0.38107, (float)0.38238, (float)0.38364, (float)0.38485, (float)0.38602, (float)0.38714, (float)0.38821, (float)0.38924, (float)0.39023, (float)0.39118, (float)0.39209, (float)0.39295, (float)0.39376, (float)0.39452, (float)0.39523, (float)0.39589, (float)0.39652, (float)0.39712, (float)0.39769, (float)0.39823, (float)0.39876, (float)0.39925, (float)0.39971, (float)0.40015, (float)0.40057, (float)0.40096, (float)0.40132, (float)0.40166, (float)0.40196, (float)0.40223, (float)0.40248, (float)0.40272, (float)0.40294, (float)0.40316, (float)0.40337, (float)0.40358, (float)0.40378, (float)0.40398, (float)0.40416, (float)0.40433, (float)0.40449, (float)0.40465, (float)0.40481, (float)0.40497, (float)0.40513, (float)0.4053, (float)0.40546, (float)0.40561, (float)0.40577, (float)0.40592, (float)0.40607, (float)0.40621, (float)0.40634, (float)0.40645, (float)0.40654, (float)0.40661, (float)0.40668, (float)0.40673, (float)0.40679, (float)0.40684, (float)0.40689, (float)0.40693, (float)0.40697, (float)0.407, (float)0.40703, (float)0.40706, (float)0.40708 };
        /// <summary>
        /// The four ...DiagDiff tables are used as the change of their matching table from index k
        /// to k+1, so the lookups can interpolate without recomputing differences. Example:
        /// aDiag[1] - aDiag[0] = 4.26085 - 4.26091 = -0.00006, which is aDiagDiff[0]. This table
        /// and yDiagDiff feed GetXStart.
        /// </summary>
        private static readonly System.Single[] xDiagDiff = { (float)-2.4E-05, (float)-1.5E-05, (float)-1.6E-05, (float)-2.1E-05, (float)-2.8E-05, (float)-3.6E-05, (float)-4E-05, (float)-4.3E-05, (float)-4.4E-05, (float)-4.4E-05, (float)-4.7E-05, (float)-4.9E-05, (float)-5E-05, (float)-4.9E-05, (float)-4.6E-05, (float)-4.6E-05, (float)-4.6E-05, (float)-4.4E-05, (float)-4.4E-05, (float)-4.3E-05, (float)-4.6E-05, (float)-5.3E-05, (float)-6.4E-05, (float)-7.3E-05, (float)-8E-05, (float)-8.7E-05, (float)-9.1E-05, (float)-9.2E-05, (float)-8.9E-05, (float)-8.5E-05, (float)-8.8E-05, (float)-9.3E-05, (float)-0.0001, (float)-0.000104, (float)-0.000105, (float)-0.000105, (float)-0.000111, (float)-0.00013, (float)-0.000154, (float)-0.00018, (float)-0.000201, (float)-0.000213, (float)-0.000222, (float)-0.00023, (float)-0.00024, (float)-0.000251, (float)-0.000264, (float)-0.000281, (float)-0.000302, (float)-0.000325, (float)-0.000353, (float)-0.000379, (float)-0.0004, (float)-0.000418, (float)-0.000433, (float)-0.000449, (float)-0.000469, (float)-0.000494, (float)-0.00052, (float)-0.000551, (float)-0.000584, (float)-0.000618, (float)-0.000658, (float)-0.000701, (float)-0.000746, (float)-0.000795, (float)-0.000844, (float)-0.000893, (float)-0.000942, (float)-0.00099, (float)-0.001036, (float)-0.00108, (float)-0.001128, (float)-0.001178, (float)-0.001234, (float)-0.001294, (float)-0.001354, (float)-0.001409, (float)-0.00146, (float)-0.001508, (float)-0.001555, (float)-0.001609, (float)-0.001675, (float)-0.001757, (float)-0.001861, (float)-0.001994, (float)-0.002138, (float)-0.002285, (float)-0.002424, (float)-0.002544, (float)-0.002649, (float)-0.002768, (float)-0.002894, (float)-0.003031, (float)-0.003182, (float)-0.003333, (float)-0.003485, (float)-0.003648, (float)-0.003824, (float)-0.00401, (float)-0.004212, (float)-0.004402, (float)-0.004564, (float)-0.004679, (float)-0.004731, (float)-0.004713, (float)-0.004677, (float)-0.004649, (float)-0.004636, (float)-0.00464, (float)-0.004634, (float)-0.004562, (float)-0.004439, (float)-0.004262, (float)-0.004034, (float)-0.003755, (float)-0.003437, (float)-0.003085, (float)-0.002707, (float)-0.002308, (float)-0.001883, (float)-0.00141, (float)-0.000893, (float)-0.000346, (float)0.000223, (float)0.000787, (float)0.001365, (float)0.001977, (float)0.002615, (float)0.003267, (float)0.003896, (float)0.004478, (float)0.005029, (float)0.005547, (float)0.006032, (float)0.006476, (float)0.006849, (float)0.007149, (float)0.00739, (float)0.007586, (float)0.007751, (float)0.007889, (float)0.007998, (float)0.008081, (float)0.00814, (float)0.008186, (float)0.008199, (float)0.008156, (float)0.008071, (float)0.007949, (float)0.007813, (float)0.007702, (float)0.007613, (float)0.007541, (float)0.007485, (float)0.007433, (float)0.007381, (float)0.00734, (float)0.007307, (float)0.007283, (float)0.007265, (float)0.007248, (float)0.00723, (float)0.007215, (float)0.007197, (float)0.007183, (float)0.007171, (float)0.007163, (float)0.007158, (float)0.007154, (float)0.007156, (float)0.007154, (float)0.007152, (float)0.00715, (float)0.007147, (float)0.00715, (float)0.007151, (float)0.00715, (float)0.007145, (float)0.007143, (float)0.007142, (float)0.007135, (float)0.007128, (float)0.007119, (float)0.00711, (float)0.0071, (float)0.007085, (float)0.007068, (float)0.007047, (float)0.007026, (float)0.007003, (float)0.006976, (float)0.006945, (float)0.006913, (float)0.006876, (float)0.006837, (float)0.006793, (float)0.006746, (float)0.006694, (float)0.006641, (float)0.006587, (float)0.006527, (float)0.006466, (float)0.006397, (float)0.006324, (float)0.006244, (float)0.006162, (float)0.006076, (float)0.005988, (float)0.005894, (float)0.005802, (float)0.005697, (float)0.005575, (float)0.005433, (float)0.005275, (float)0.005102, (float)0.004942, (float)0.004802, (float)0.00468, (float)0.004578, (float)0.004484, (float)0.004379, (float)0.004256, (float)0.004117, (float)0.00396, (float)0.003795, (float)0.003641, (float)0.003497, (float)0.003362, (float)0.003236, (float)0.00311, (float)0.002985, (float)0.002861, (float)0.002739, (float)0.00262, (float)0.002503, (float)0.002389, (float)0.002279, (float)0.002176, (float)0.002078, (float)0.001986, (float)0.001899, (float)0.001817, (float)0.001738, (float)0.001662, (float)0.001587, (float)0.001516, (float)0.001454, (float)0.0014, (float)0.001355, (float)0.001313, (float)0.001269, (float)0.001224, (float)0.001177, (float)0.001131, (float)0.001085, (float)0.001042, (float)0.001, (float)0.000957, (float)0.000917, (float)0.000879, (float)0.000841, (float)0.000802, (float)0.00076, (float)0.000717, (float)0.00067, (float)0.000626, (float)0.000586, (float)0.000553, (float)0.000525, (float)0.000503, (float)0.00048, (float)0.000457, (float)0.000432, (float)0.000408, (float)0.000384, (float)0.000364, (float)0.000341, (float)0.000317, (float)0.000291, (float)0.000265, (float)0.00024, (float)0.000219, (float)0.000203, (float)0.000193, (float)0.000191, (float)0.000187, (float)0.000183, (float)0.000176, (float)0.000167, (float)0.000157, (float)0.00015, (float)0.000143, (float)0.000138, (float)0.000138, (float)0.00014, (float)0.000141, (float)0.000142, (float)0.000139, (float)0.000136, (float)0.000134, (float)0.000132, (float)0.00013, (float)0.000123, (float)0.000111, (float)9.6E-05, (float)7.8E-05, (float)6.5E-05, (float)5.5E-05, (float)4.9E-05, (float)4.8E-05, (float)4.4E-05, (float)4.1E-05, (float)3.7E-05, (float)3.2E-05, (float)2.9E-05, (float)2.8E-05, (float)2.4E-05, (float)1.7E-05 };
        /// <summary>
        /// Paired with xDiagDiff in GetXStart, where it is the divisor; an entry of 0 there would
        /// give an infinite ratio.
        /// </summary>
        private static readonly System.Single[] yDiagDiff = { (float)0, (float)9E-06, (float)9E-06, (float)4E-06, (float)-5E-06, (float)-1.7E-05, (float)-2.1E-05, (float)-1.7E-05, (float)-1E-05, (float)-1E-06, (float)1E-05, (float)1.2E-05, (float)7E-06, (float)-4E-06, (float)-1.7E-05, (float)-2.8E-05, (float)-3E-05, (float)-2.9E-05, (float)-2.3E-05, (float)-1.6E-05, (float)-1.1E-05, (float)-7E-06, (float)-4E-06, (float)-1E-06, (float)1E-06, (float)6E-06, (float)1E-05, (float)8E-06, (float)3E-06, (float)-3E-06, (float)-4E-06, (float)1E-06, (float)7E-06, (float)1.2E-05, (float)1.8E-05, (float)2.2E-05, (float)3.4E-05, (float)5E-05, (float)7.1E-05, (float)9.2E-05, (float)0.000109, (float)0.000123, (float)0.000136, (float)0.000151, (float)0.000168, (float)0.000185, (float)0.000203, (float)0.000221, (float)0.000241, (float)0.000261, (float)0.000284, (float)0.000307, (float)0.00033, (float)0.000354, (float)0.000381, (float)0.000408, (float)0.000438, (float)0.000463, (float)0.000486, (float)0.000507, (float)0.000527, (float)0.000552, (float)0.000583, (float)0.000617, (float)0.000656, (float)0.000698, (float)0.000741, (float)0.000783, (float)0.000825, (float)0.000865, (float)0.000904, (float)0.000947, (float)0.000998, (float)0.001058, (float)0.001128, (float)0.00121, (float)0.001297, (float)0.001388, (float)0.001483, (float)0.001585, (float)0.001691, (float)0.001819, (float)0.001988, (float)0.002202, (float)0.002476, (float)0.002813, (float)0.003184, (float)0.003574, (float)0.003976, (float)0.004377, (float)0.004785, (float)0.005242, (float)0.005751, (float)0.006315, (float)0.006947, (float)0.007643, (float)0.008378, (float)0.009143, (float)0.009938, (float)0.010757, (float)0.011615, (float)0.012549, (float)0.013554, (float)0.014612, (float)0.015691, (float)0.016745, (float)0.017786, (float)0.018842, (float)0.019906, (float)0.020974, (float)0.022005, (float)0.022919, (float)0.023698, (float)0.024323, (float)0.024782, (float)0.025053, (float)0.025199, (float)0.025252, (float)0.025197, (float)0.025019, (float)0.024645, (float)0.024048, (float)0.023331, (float)0.022564, (float)0.021812, (float)0.021075, (float)0.020222, (float)0.019222, (float)0.018071, (float)0.016773, (float)0.015426, (float)0.014018, (float)0.012474, (float)0.010822, (float)0.00909, (float)0.007375, (float)0.005773, (float)0.004262, (float)0.002848, (float)0.001529, (float)0.000287, (float)-0.000801, (float)-0.001696, (float)-0.002415, (float)-0.002971, (float)-0.003437, (float)-0.003842, (float)-0.004154, (float)-0.004379, (float)-0.004531, (float)-0.004626, (float)-0.004719, (float)-0.004832, (float)-0.004959, (float)-0.005099, (float)-0.00523, (float)-0.005344, (float)-0.00546, (float)-0.005575, (float)-0.005691, (float)-0.005805, (float)-0.00591, (float)-0.006008, (float)-0.006099, (float)-0.006183, (float)-0.006262, (float)-0.006337, (float)-0.006409, (float)-0.006474, (float)-0.006534, (float)-0.006596, (float)-0.006649, (float)-0.006696, (float)-0.006739, (float)-0.00678, (float)-0.00682, (float)-0.006856, (float)-0.006885, (float)-0.006908, (float)-0.006928, (float)-0.006949, (float)-0.00696, (float)-0.006971, (float)-0.006979, (float)-0.006985, (float)-0.006989, (float)-0.006987, (float)-0.006982, (float)-0.006973, (float)-0.006962, (float)-0.006948, (float)-0.006929, (float)-0.006907, (float)-0.006879, (float)-0.006849, (float)-0.006813, (float)-0.006774, (float)-0.006728, (float)-0.006676, (float)-0.00662, (float)-0.006562, (float)-0.006502, (float)-0.006436, (float)-0.006366, (float)-0.006291, (float)-0.006209, (float)-0.006126, (float)-0.006041, (float)-0.005956, (float)-0.00587, (float)-0.005785, (float)-0.005689, (float)-0.005568, (float)-0.005428, (float)-0.005265, (float)-0.005088, (float)-0.004923, (float)-0.00478, (float)-0.004659, (float)-0.004556, (float)-0.004465, (float)-0.004361, (float)-0.004237, (float)-0.004097, (float)-0.003936, (float)-0.003767, (float)-0.00361, (float)-0.003465, (float)-0.003332, (float)-0.00321, (float)-0.003092, (float)-0.002972, (float)-0.002852, (float)-0.002733, (float)-0.002615, (float)-0.002498, (float)-0.002386, (float)-0.002277, (float)-0.002172, (float)-0.002072, (float)-0.001976, (float)-0.001887, (float)-0.001804, (float)-0.001725, (float)-0.001649, (float)-0.001576, (float)-0.001508, (float)-0.001447, (float)-0.001394, (float)-0.001349, (float)-0.001308, (float)-0.001266, (float)-0.001221, (float)-0.001175, (float)-0.001128, (float)-0.001084, (float)-0.001041, (float)-0.000998, (float)-0.000956, (float)-0.000915, (float)-0.000877, (float)-0.000839, (float)-0.000799, (float)-0.000758, (float)-0.000714, (float)-0.000666, (float)-0.000622, (float)-0.000582, (float)-0.000548, (float)-0.000522, (float)-0.000503, (float)-0.00048, (float)-0.000457, (float)-0.000432, (float)-0.000408, (float)-0.000384, (float)-0.000364, (float)-0.000341, (float)-0.000317, (float)-0.000291, (float)-0.000265, (float)-0.00024, (float)-0.000219, (float)-0.000203, (float)-0.000193, (float)-0.000191, (float)-0.000187, (float)-0.000183, (float)-0.000176, (float)-0.000167, (float)-0.000157, (float)-0.00015, (float)-0.000143, (float)-0.000138, (float)-0.000138, (float)-0.00014, (float)-0.000141, (float)-0.000142, (float)-0.000139, (float)-0.000136, (float)-0.000134, (float)-0.000132, (float)-0.00013, (float)-0.000123, (float)-0.000111, (float)-9.6E-05, (float)-7.8E-05, (float)-6.5E-05, (float)-5.5E-05, (float)-4.9E-05, (float)-4.8E-05, (float)-4.4E-05, (float)-4.1E-05, (float)-3.7E-05, (float)-3.2E-05, (float)-2.9E-05, (float)-2.8E-05, (float)-2.4E-05, (float)-1.7E-05 };
        /// <summary>
        /// Divisor for angle interpolation: (Fi - aDiag[k]) / aDiagDiff[k] is the fraction of the
        /// way from entry k toward k+1, negative over negative because the angles fall.
        /// </summary>
        private static readonly System.Single[] aDiagDiff = { (float)-6E-05, (float)-5E-05, (float)-5E-05, (float)-6E-05, (float)-6E-05, (float)-7E-05, (float)-7E-05, (float)-9E-05, (float)-9E-05, (float)-0.00011, (float)-0.00013, (float)-0.00013, (float)-0.00014, (float)-0.00011, (float)-9E-05, (float)-8E-05, (float)-8E-05, (float)-8E-05, (float)-8E-05, (float)-8E-05, (float)-0.0001, (float)-0.00012, (float)-0.00016, (float)-0.00018, (float)-0.00019, (float)-0.00022, (float)-0.00024, (float)-0.00024, (float)-0.00022, (float)-0.0002, (float)-0.00021, (float)-0.00023, (float)-0.00026, (float)-0.00027, (float)-0.00028, (float)-0.00028, (float)-0.00031, (float)-0.00038, (float)-0.00047, (float)-0.00055, (float)-0.00062, (float)-0.00067, (float)-0.00071, (float)-0.00075, (float)-0.00079, (float)-0.00084, (float)-0.00089, (float)-0.00096, (float)-0.00103, (float)-0.00112, (float)-0.00121, (float)-0.00131, (float)-0.00138, (float)-0.00146, (float)-0.00153, (float)-0.00161, (float)-0.00169, (float)-0.00179, (float)-0.00188, (float)-0.00199, (float)-0.00209, (float)-0.00221, (float)-0.00235, (float)-0.00251, (float)-0.00266, (float)-0.00284, (float)-0.00302, (float)-0.0032, (float)-0.00338, (float)-0.00356, (float)-0.00372, (float)-0.00389, (float)-0.00409, (float)-0.00429, (float)-0.00454, (float)-0.0048, (float)-0.00509, (float)-0.00535, (float)-0.00563, (float)-0.00591, (float)-0.0062, (float)-0.00654, (float)-0.00698, (float)-0.00753, (float)-0.00825, (float)-0.00915, (float)-0.01015, (float)-0.01122, (float)-0.01233, (float)-0.01343, (float)-0.01455, (float)-0.01585, (float)-0.01732, (float)-0.01898, (float)-0.02091, (float)-0.02308, (float)-0.02546, (float)-0.02807, (float)-0.03095, (float)-0.03406, (float)-0.03747, (float)-0.04123, (float)-0.0453, (float)-0.04959, (float)-0.05399, (float)-0.0583, (float)-0.06252, (float)-0.06669, (float)-0.07059, (float)-0.07402, (float)-0.07659, (float)-0.07793, (float)-0.07793, (float)-0.0766, (float)-0.07412, (float)-0.07066, (float)-0.06668, (float)-0.06248, (float)-0.0582, (float)-0.05394, (float)-0.04966, (float)-0.04548, (float)-0.04163, (float)-0.03826, (float)-0.0354, (float)-0.03294, (float)-0.03067, (float)-0.02859, (float)-0.02667, (float)-0.0249, (float)-0.02331, (float)-0.02184, (float)-0.02042, (float)-0.01905, (float)-0.01776, (float)-0.0166, (float)-0.0156, (float)-0.01468, (float)-0.01387, (float)-0.01315, (float)-0.01253, (float)-0.01203, (float)-0.0117, (float)-0.01151, (float)-0.01142, (float)-0.01141, (float)-0.01142, (float)-0.01141, (float)-0.01141, (float)-0.01139, (float)-0.01138, (float)-0.01144, (float)-0.01152, (float)-0.01164, (float)-0.01178, (float)-0.01195, (float)-0.01215, (float)-0.01238, (float)-0.01265, (float)-0.01295, (float)-0.01329, (float)-0.01367, (float)-0.01405, (float)-0.01449, (float)-0.01495, (float)-0.01543, (float)-0.01597, (float)-0.01655, (float)-0.01716, (float)-0.01782, (float)-0.01854, (float)-0.01928, (float)-0.02007, (float)-0.02089, (float)-0.02176, (float)-0.02269, (float)-0.02365, (float)-0.02465, (float)-0.02566, (float)-0.02674, (float)-0.02784, (float)-0.02894, (float)-0.03007, (float)-0.0312, (float)-0.03234, (float)-0.03345, (float)-0.03455, (float)-0.03558, (float)-0.03657, (float)-0.03748, (float)-0.03832, (float)-0.03904, (float)-0.03965, (float)-0.04012, (float)-0.04046, (float)-0.04063, (float)-0.04066, (float)-0.04052, (float)-0.0402, (float)-0.03976, (float)-0.03916, (float)-0.03846, (float)-0.03762, (float)-0.03667, (float)-0.03563, (float)-0.0345, (float)-0.03333, (float)-0.03213, (float)-0.03091, (float)-0.02968, (float)-0.02848, (float)-0.02725, (float)-0.02593, (float)-0.02458, (float)-0.02318, (float)-0.02179, (float)-0.02052, (float)-0.01938, (float)-0.01839, (float)-0.01752, (float)-0.01672, (float)-0.01591, (float)-0.01507, (float)-0.01421, (float)-0.01334, (float)-0.01247, (float)-0.01168, (float)-0.01099, (float)-0.01034, (float)-0.00977, (float)-0.00924, (float)-0.00871, (float)-0.00822, (float)-0.00774, (float)-0.00729, (float)-0.00686, (float)-0.00646, (float)-0.00608, (float)-0.00571, (float)-0.00539, (float)-0.00508, (float)-0.00479, (float)-0.00453, (float)-0.00428, (float)-0.00406, (float)-0.00384, (float)-0.00364, (float)-0.00346, (float)-0.00331, (float)-0.00318, (float)-0.00305, (float)-0.00294, (float)-0.00281, (float)-0.00269, (float)-0.00256, (float)-0.00245, (float)-0.00233, (float)-0.00223, (float)-0.00212, (float)-0.00202, (float)-0.00192, (float)-0.00183, (float)-0.00174, (float)-0.00164, (float)-0.00153, (float)-0.00143, (float)-0.00133, (float)-0.00124, (float)-0.00116, (float)-0.0011, (float)-0.00106, (float)-0.00101, (float)-0.00096, (float)-0.00091, (float)-0.00085, (float)-0.0008, (float)-0.00076, (float)-0.00071, (float)-0.00065, (float)-0.0006, (float)-0.00055, (float)-0.0005, (float)-0.00045, (float)-0.00041, (float)-0.0004, (float)-0.00039, (float)-0.00039, (float)-0.00037, (float)-0.00036, (float)-0.00034, (float)-0.00032, (float)-0.00031, (float)-0.00029, (float)-0.00028, (float)-0.00028, (float)-0.00029, (float)-0.00028, (float)-0.00029, (float)-0.00028, (float)-0.00028, (float)-0.00027, (float)-0.00027, (float)-0.00026, (float)-0.00025, (float)-0.00022, (float)-0.0002, (float)-0.00015, (float)-0.00013, (float)-0.00012, (float)-9E-05, (float)-0.0001, (float)-9E-05, (float)-8E-05, (float)-8E-05, (float)-6E-05, (float)-6E-05, (float)-6E-05, (float)-4E-05, (float)-4E-05 };
        /// <summary>
        /// Radius step from entry k to k+1. Multiplied by the angle fraction, it gives the
        /// interpolated edge distance in IsCoorOnDiagram and GetCoorOnDiagram.
        /// </summary>
        private static readonly System.Single[] rDiagDiff = { (float)1E-05, (float)-1E-05, (float)0, (float)1E-05, (float)2E-05, (float)3E-05, (float)3E-05, (float)4E-05, (float)3E-05, (float)2E-05, (float)1E-05, (float)1E-05, (float)1E-05, (float)3E-05, (float)3E-05, (float)5E-05, (float)5E-05, (float)4E-05, (float)4E-05, (float)3E-05, (float)3E-05, (float)3E-05, (float)4E-05, (float)3E-05, (float)3E-05, (float)4E-05, (float)3E-05, (float)3E-05, (float)4E-05, (float)4E-05, (float)4E-05, (float)4E-05, (float)4E-05, (float)3E-05, (float)3E-05, (float)3E-05, (float)2E-05, (float)1E-05, (float)0, (float)0, (float)-1E-05, (float)-1E-05, (float)-3E-05, (float)-3E-05, (float)-4E-05, (float)-6E-05, (float)-6E-05, (float)-7E-05, (float)-8E-05, (float)-9E-05, (float)-0.0001, (float)-0.0001, (float)-0.00011, (float)-0.00013, (float)-0.00014, (float)-0.00016, (float)-0.00017, (float)-0.00019, (float)-0.00019, (float)-0.00019, (float)-0.0002, (float)-0.0002, (float)-0.0002, (float)-0.00022, (float)-0.00022, (float)-0.00024, (float)-0.00024, (float)-0.00026, (float)-0.00027, (float)-0.00027, (float)-0.00028, (float)-0.00029, (float)-0.00031, (float)-0.00032, (float)-0.00035, (float)-0.00039, (float)-0.00042, (float)-0.00046, (float)-0.0005, (float)-0.00055, (float)-0.00061, (float)-0.00067, (float)-0.00076, (float)-0.00088, (float)-0.00102, (float)-0.0012, (float)-0.0014, (float)-0.00159, (float)-0.00178, (float)-0.00198, (float)-0.00217, (float)-0.00238, (float)-0.0026, (float)-0.00284, (float)-0.00308, (float)-0.00333, (float)-0.00356, (float)-0.00376, (float)-0.0039, (float)-0.00396, (float)-0.00395, (float)-0.00389, (float)-0.00376, (float)-0.00355, (float)-0.00323, (float)-0.0028, (float)-0.00216, (float)-0.00133, (float)-0.00026, (float)0.00104, (float)0.00254, (float)0.00418, (float)0.00588, (float)0.00758, (float)0.00921, (float)0.01068, (float)0.01198, (float)0.0131, (float)0.01404, (float)0.01476, (float)0.01523, (float)0.01541, (float)0.01534, (float)0.01512, (float)0.0148, (float)0.01441, (float)0.01387, (float)0.01316, (float)0.01224, (float)0.01117, (float)0.01002, (float)0.00881, (float)0.00747, (float)0.00603, (float)0.00449, (float)0.00297, (float)0.00154, (float)0.00021, (float)-0.00102, (float)-0.00218, (float)-0.00326, (float)-0.00422, (float)-0.00498, (float)-0.0056, (float)-0.00606, (float)-0.00643, (float)-0.00674, (float)-0.00695, (float)-0.00705, (float)-0.00708, (float)-0.00706, (float)-0.00704, (float)-0.00705, (float)-0.00709, (float)-0.00714, (float)-0.00718, (float)-0.0072, (float)-0.00724, (float)-0.00727, (float)-0.00731, (float)-0.00733, (float)-0.00736, (float)-0.00737, (float)-0.00737, (float)-0.00737, (float)-0.00734, (float)-0.00733, (float)-0.00729, (float)-0.00725, (float)-0.0072, (float)-0.00714, (float)-0.00706, (float)-0.00698, (float)-0.00688, (float)-0.00677, (float)-0.00665, (float)-0.00651, (float)-0.00636, (float)-0.00619, (float)-0.00601, (float)-0.00581, (float)-0.00558, (float)-0.00535, (float)-0.00511, (float)-0.00483, (float)-0.00456, (float)-0.00425, (float)-0.00394, (float)-0.0036, (float)-0.00326, (float)-0.0029, (float)-0.00254, (float)-0.00215, (float)-0.00177, (float)-0.00137, (float)-0.00098, (float)-0.0006, (float)-0.0002, (float)0.00018, (float)0.00056, (float)0.00092, (float)0.00127, (float)0.0016, (float)0.00192, (float)0.00221, (float)0.00248, (float)0.00272, (float)0.00296, (float)0.00316, (float)0.00334, (float)0.0035, (float)0.00364, (float)0.00374, (float)0.00382, (float)0.00386, (float)0.00387, (float)0.00388, (float)0.00388, (float)0.00388, (float)0.00389, (float)0.0039, (float)0.00388, (float)0.00385, (float)0.00379, (float)0.0037, (float)0.0036, (float)0.00349, (float)0.0034, (float)0.00331, (float)0.00321, (float)0.00312, (float)0.00302, (float)0.00292, (float)0.00281, (float)0.00271, (float)0.00261, (float)0.0025, (float)0.0024, (float)0.00231, (float)0.00221, (float)0.00212, (float)0.00204, (float)0.00196, (float)0.00188, (float)0.00181, (float)0.00172, (float)0.00166, (float)0.00159, (float)0.00154, (float)0.0015, (float)0.00145, (float)0.0014, (float)0.00136, (float)0.00131, (float)0.00126, (float)0.00121, (float)0.00117, (float)0.00112, (float)0.00107, (float)0.00103, (float)0.00099, (float)0.00095, (float)0.00091, (float)0.00086, (float)0.00081, (float)0.00076, (float)0.00071, (float)0.00066, (float)0.00063, (float)0.0006, (float)0.00057, (float)0.00054, (float)0.00053, (float)0.00049, (float)0.00046, (float)0.00044, (float)0.00042, (float)0.00039, (float)0.00036, (float)0.00034, (float)0.0003, (float)0.00027, (float)0.00025, (float)0.00024, (float)0.00022, (float)0.00022, (float)0.00021, (float)0.00021, (float)0.0002, (float)0.0002, (float)0.00018, (float)0.00017, (float)0.00016, (float)0.00016, (float)0.00016, (float)0.00016, (float)0.00016, (float)0.00017, (float)0.00016, (float)0.00015, (float)0.00016, (float)0.00015, (float)0.00015, (float)0.00014, (float)0.00013, (float)0.00011, (float)9E-05, (float)7E-05, (float)7E-05, (float)5E-05, (float)6E-05, (float)5E-05, (float)5E-05, (float)4E-05, (float)4E-05, (float)3E-05, (float)3E-05, (float)3E-05, (float)2E-05 };

        /// <summary>
        /// Temperatures at which Plot_PlanckianLocus draws a cross tick and a label. Each must be a
        /// multiple of 100 between 2000 and 15000 so that Array.IndexOf finds it among the computed
        /// samples. The list must stay ascending, because Markercount walks it in the same order as
        /// the samples.
        /// </summary>
        private static readonly Int32[] PlanckianLocusCCTmarkers = { 2000, 3000, 4000, 6000, 8000, 10000, 15000 };

        /// <summary>
        /// Slope of the straight segment from the first edge point to the last: (0.26531 -
        /// 0.004964) / (0.73469 - 0.174112) ≈ 0.46442. IsCoorOnDiagram and GetCoorOnDiagram
        /// evaluate this line at a point's x to decide whether a point in the angle gap lies above
        /// or below the closing segment.
        /// </summary>
        private static readonly System.Single dSlope = (float)0.46442422;

        /// <summary>
        /// Extremes of the edge tables: the largest x (the last xDiag entry) and the smallest and
        /// largest y. RepaintGraph intersects them with the visible window, so CalculateDiagram
        /// does not scan rows above or below the shape or columns to its right.
        /// </summary>
        private static readonly System.Single xMaxDiag = (float)0.73469;
        private static readonly System.Single yMinDiag = (float)0.004774;
        private static readonly System.Single yMaxDiag = (float)0.83409;

        /// <summary>
        /// 3x3 matrix that xyToRGB applies to the vector (x/y, 1, (1-x-y)/y). Row 1 gives red, row
        /// 2 green and row 3 blue, as linear values that may be negative or larger than 1 before
        /// clipping and scaling.
        /// </summary>
        private static readonly double m11 = 2.041369, m12 = -0.5649464, m13 = -0.3446944;
        private static readonly double m21 = -0.969266, m22 = 1.8760108, m23 = 0.041556;
        private static readonly double m31 = 0.0134474, m32 = -0.1183897, m33 = 1.0154096;

        /// <summary>
        /// Set by the Load handler. Until then RepaintGraph returns at once, so property setters
        /// that run during construction or designer initialization do no drawing.
        /// </summary>
        private bool fControlLoaded;

        /// <summary>
        /// Determines whether if the control's background shows wavelength labels or not.
        /// </summary>
        protected bool vShowWavelengths;

        /// <summary>
        /// Determines whether if the control's background shows the chart's edges or not.
        /// </summary>
        protected bool vShowEdges;

        /// <summary>
        /// Determines whether if the control's background shows the Planckian Locus or not.
        /// </summary>
        protected bool vShowPlanckianLocus;

        /// <summary>
        /// Determines whether if the control's background shows the CartesianVectors or not.
        /// </summary>
        protected bool vShowVectors;

        /// <summary>
        /// Determines whether if the control's background shows the coordinates grid or not.
        /// </summary>
        protected bool vShowGrid = true;

        /// <summary>
        /// Sets or returns the color of the control's page backcolor
        /// </summary>
        protected Color vBackColor = SystemColors.Control;

        /// <summary>
        /// Sets or returns the color used to draw the control's texts color
        /// </summary>
        protected Color vForeColor = Color.FromArgb(80, 80, 80);

        /// <summary>
        /// Sets or returns the color used to draw the control's grid lines color
        /// </summary>
        protected Color vGridColor = Color.FromArgb(190, 190, 190);

        /// <summary>
        /// Sets or returns the color used to draw the Planckian Locus color
        /// </summary>
        protected Color vPlanckianLocusColor = Color.Ivory;

        /// <summary>
        /// Sets or returns the control's texts font
        /// </summary>
        protected Font vTextFont = new Font("Arial", 8, FontStyle.Regular);

        /// <summary>
        /// Sets or returns whether chart's markers coordinates value are limited to graphic area or extended to display area
        /// </summary>
        protected bool vLimitCoordinates = true;

        /// <summary>
        /// Returns the control's current coordinates
        /// </summary>
        protected sXY vCurrentXY;

        /// <summary>
        /// Defines the CIE chart's x-coordinate point type
        /// </summary>
        public struct sXY
        {
            /// <summary>
            /// Chart coordinate pair. GetXY returns x = y = -1 when a pixel maps outside the
            /// chart's range, and MouseMove tests x == -1 for that case.
            /// </summary>
            public float x;
            public float y;
        }

        /// <summary>
        /// Defines the CIE chart's marker type
        /// </summary>
        public struct sMarker
        {
            /// <summary>
            /// Logical marker data held in Markers_Pos, parallel to the Label controls in Markers.
            /// x and y are chart coordinates after any clamping, and Enabled is the requested
            /// visibility; a marker outside the zoomed window stays hidden even when Enabled is
            /// true. Name is the text ShowCoordinatesBox shows in brackets.
            /// </summary>
            public float x;
            public float y;
            public Boolean Enabled;
            public string Name;
        }

        #region Graphic properties variables

        /// <summary>
        /// Last Enabled value that led to a repaint. OnEnabledChanged compares against it so that
        /// the graph is recomposed once per real change.
        /// </summary>
        private Boolean EnabledPrev;

        // Graphic properties
        private float Graph_Xpos;
        /// <summary>
        /// Pixel rectangle of the plot area inside the client area, set by RepaintGraph from the
        /// measured label sizes. Chart x maps to Graph_Xpos + (x - GraphData_Xini) * Graph_Width /
        /// (GraphData_Xend - GraphData_Xini). Chart y is measured upward from Graph_Ypos +
        /// Graph_Height, because screen y grows downward.
        /// </summary>
        private float Graph_Ypos;
        private float Graph_Width;
        private float Graph_Height;
        /// <summary>
        /// Visible chart window. The full view is x from 0 to 0.8 and y from 0 to 0.9, an 8:9 ratio
        /// that the zoom code keeps. The zoom handlers, SetZoom and ZoomOut rewrite these four
        /// values and then force a rebuild of the base bitmap.
        /// </summary>
        private float GraphData_Xini = 0.0f;
        private float GraphData_Xend = 0.8f;
        private float GraphData_Yini = (float)0.0;
        private float GraphData_Yend = (float)0.9;
        /// <summary>
        /// Size of an axis label as measured in RepaintGraph; it fixes the left, top and bottom
        /// margins of the plot area.
        /// </summary>
        private float txtWidth;
        private float txtHeight;

        #endregion

        #region Planckian Locus

        /// <summary>
        /// Planckian locus samples in chart coordinates, with their temperatures.
        /// Plot_PlanckianLocus computes them on its first call and reuses them afterwards; null
        /// means they have not been computed yet.
        /// </summary>
        private float[] PlanckianLocusX = null;
        private float[] PlanckianLocusY = null;
        private Int32[] PlanckianLocusCCT = null;

        #endregion

        #region Markers

        /// <summary>
        /// Label controls that render the markers. Index k matches Markers_Pos[k], and each label
        /// is named "Marker" + k. RepositionMarkers, DeleteMarker and Plot_MarkerShadows find a
        /// label in Controls by that name, and ShowCoordinatesBox parses the index back out of it,
        /// so insert and delete rename every label afterwards.
        /// </summary>
        private Label[] Markers;
        /// <summary>
        /// Number of markers. Both arrays are resized to exactly this length on every add and
        /// delete.
        /// </summary>
        private Int32 Markers_Count;

        private sMarker[] Markers_Pos;

        #endregion

        #region Gamut

        /// <summary>
        /// Defines the gamut coordinates graphic object
        /// </summary>
        private sXY[] Gamut_Coordinates = new sXY[3];
        /// <summary>
        /// Set by SetGamut or by the GamutEnabled property. While it is true, RepaintGraph draws
        /// the triangle from Gamut_Coordinates, whose three points start at (0,0).
        /// </summary>
        private Boolean vGamutEnabled;

        #endregion

        #region RGB values variables

        /// <summary>
        /// Defines the CIE chart's RGB point type
        /// </summary>
        public struct sRGB
        {
            /// <summary>
            /// Channels are floats so that xyToRGB can return negative or unscaled values before
            /// CalculateDiagram clips them and NormalizeRGB scales them to 0..255.
            /// </summary>
            public float Red;
            public float Green;
            public float Blue;
        }

        #endregion

        #region Zoom variables

        /// <summary>
        /// True from a left-button press that starts a zoom drag until the matching release.
        /// Zoom_P1 is the press point, and Zoom_P2 is the aspect-corrected current corner, which
        /// stays Point.Empty until the mouse moves.
        /// </summary>
        private Boolean Zoom_Selecting;
        private Point Zoom_P1;
        private Point Zoom_P2;
        /// <summary>
        /// Visible width divided by the full width 0.8, so 1 means unzoomed. The wheel changes it
        /// by Zoom_ScaleStep per event, and zooming in is refused once another step would not stay
        /// above Zoom_MaxScaleFactor.
        /// </summary>
        private float Zoom_ScaleFactor = (float)1.0;
        /// <summary>
        /// With a step of 0.08 and a limit of 0.02, the smallest window the wheel reaches is a
        /// factor of about 0.04. That is roughly 0.032 by 0.036 chart units.
        /// </summary>
        private const float Zoom_MaxScaleFactor = (float)0.02;
        private const float Zoom_ScaleStep = (float)0.08;

        #endregion

        #region Background images

        /// <summary>
        /// Base layer holding the background, watermark, coloured shape and grid; it is rebuilt
        /// only when flagRedrawbmpDiagram is set. bmpDiagram is the composed image handed to
        /// BackgroundImage. It is replaced on each RepaintGraph, and the previous one is disposed
        /// after the swap.
        /// </summary>
        private Bitmap bmpBaseDiagram;
        private Bitmap bmpDiagram;
        /// <summary>
        /// Starts true so that the first RepaintGraph after Load builds the base layer. Setters
        /// that change that layer set it again, and RepaintGraph clears it only after a complete
        /// rebuild.
        /// </summary>
        private Boolean flagRedrawbmpDiagram = true;

        #endregion

        #region Measure variables

        /// <summary>
        /// Set from outside through ControlKeyPressed. On a left click the control reads it to
        /// choose between starting a measurement and starting a zoom drag.
        /// </summary>
        private Boolean fControlKey;
        /// <summary>
        /// Measurement state. Measure_P1 is the start point fixed by the first click. Measure_P2
        /// follows the mouse, clamped to the plot area, or snaps to a marker's centre.
        /// </summary>
        private Boolean Measure_Running;
        private Point Measure_P1;
        private Point Measure_P2;

        #endregion

        #region Reference lines variables

        /// <summary>
        /// Switch for the crosshair and the coordinates readout. ReferenceLine_Pos is the last
        /// mouse position to draw through, and Point.Empty means there is nothing to draw.
        /// </summary>
        private Boolean ReferenceLines_Enabled = true;
        private Point ReferenceLine_Pos = Point.Empty;

        #endregion

        #region Coordinates color box variables
        /// <summary>
        /// Top corner of the plot area that holds the coordinates label. MouseMove flips it when
        /// the cursor comes within 3 pixels of the label, so the label moves away from the pointer.
        /// </summary>
        eLegendPosition LegendPosition = eLegendPosition.RIGHT;
        #endregion

        #region Vector line variables

        /// <summary>
        /// A named outline of chart points, closed when drawn. Because it is a struct stored in a
        /// List, changing it means copying it out, modifying the copy and writing it back, as
        /// EnableVector does.
        /// </summary>
        private struct sVectorItem
        {
            public sXY[] Coordinates;
            public string Name;
            public Boolean Enabled;
        }

        /// <summary>
        /// Vectors in insertion order. Their indices are the ones GetVector, EnableVector and
        /// RemoveVector accept, and RemoveVector shifts later entries down by one.
        /// </summary>
        private List<sVectorItem> Vectors = new List<sVectorItem>();

        #endregion

        #endregion

        #region Control's sub routines

        /// <summary>
        /// CIEchartCtrl constructor
        /// </summary>
        public CIEchartCtrl()
        {
            // Creates the coordinates label and wires the event handlers. No drawing happens here,
            // because fControlLoaded is still false.
            InitializeComponent();

            // Records the initial state so that OnEnabledChanged repaints only when the value
            // really differs.
            EnabledPrev = Enabled; // set graph to coloured mode
        }

        /// <summary>
        /// CIEchartCtrl load event: Loads basic graphic and measurements data
        /// </summary>
        private void CIEchartCtrl_Load(object sender, EventArgs e)
        {
            // Opens the gate that RepaintGraph checks, then forces the first full render,
            // including the base bitmap.
            fControlLoaded = true;

            flagRedrawbmpDiagram = true;

            RepaintGraph();

            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        /// <summary>
        /// Mouse leaves the control area: If the reference lines are enabled, the drawed indicator lines are cleared away.
        /// </summary>
        private void CIEchartCtrl_MouseLeave(object sender, EventArgs e)
        {
            // Drops the crosshair position and requests a repaint, so the lines disappear once the
            // cursor leaves the control.
            if (ReferenceLines_Enabled)
            {
                ClearReferenceLines();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Control's enabled property value changes: key to graph colour
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // The disabled look changes several layers: the base bitmap is drawn faded, and the
            // axis, edge and locus colours get lower alpha. A real change in Enabled therefore
            // recomposes the graph; the base bitmap itself is reused.
            if (EnabledPrev != Enabled) // any change in Enabled value
            {
                EnabledPrev = Enabled;
                RepaintGraph();
            }

            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Control's OnPaint event: Displays the decoration layers of the control
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Marker shadows are painted here, on top of the background image, before base.OnPaint
            // raises the Paint event that draws the crosshair, the zoom frame or the measure line.
            Graphics g = e.Graphics;

            // 4. Markers shadows
            Plot_MarkerShadows(ref g);

            g = null;

            base.OnPaint(e);
        }

        /// <summary>
        /// Control's Paint event: Draws reference lines, Zooming rectangle and measure lines
        /// </summary>
        private void CIEchartCtrl_Paint(object sender, PaintEventArgs e)
        {
            // One overlay is drawn per paint, in this priority: measurement line, then zoom frame,
            // then crosshair. The crosshair is skipped while either of the other modes is active.
            if (Measure_Running) // Measuring is enabled
            {
                // Nothing is drawn until the mouse has moved after the start click, because
                // Measure_Start sets P2 to Point.Empty.
                if ((Measure_P1 != Measure_P2) && (Measure_P2 != Point.Empty))
                {
                    // Draw measure line
                    DrawMeasureLine(e.Graphics);
                }
            }
            else if (Zoom_Selecting) // Zooming is enabled
            {
                if ((Zoom_P1 != Zoom_P2) && (Zoom_P2 != Point.Empty))
                {
                    // Draws the zooming rectangle
                    DrawZoomRectangle(Zoom_P1, Zoom_P2, e.Graphics);
                }
            }
            else // Zooming or measuring could be enabled
            {
                if ((ReferenceLines_Enabled) && (ReferenceLine_Pos != Point.Empty))
                {
                    // Clamps the cursor to the plot rectangle so the crosshair sits on the plot
                    // edge when the mouse is in the margins. The two lines always span the full
                    // plot height and width.
                    Point MyPoint = ReferenceLine_Pos; // device coordinates to graph coordinates

                    if (MyPoint.X < Graph_Xpos)
                    {
                        MyPoint.X = Convert.ToInt32(Graph_Xpos);
                    }
                    else if (MyPoint.X > (Graph_Xpos + Graph_Width))
                    {
                        MyPoint.X = Convert.ToInt32(Graph_Xpos + Graph_Width);
                    }

                    if (MyPoint.Y < Graph_Ypos)
                    {
                        MyPoint.Y = Convert.ToInt32(Graph_Ypos);
                    }
                    else if (MyPoint.Y > (Graph_Ypos + Graph_Height))
                    {
                        MyPoint.Y = Convert.ToInt32(Graph_Ypos + Graph_Height);
                    }

                    e.Graphics.DrawLine(Pens.Black, new Point(MyPoint.X, Convert.ToInt32(Graph_Ypos)), new Point(MyPoint.X, Convert.ToInt32(Graph_Ypos + Graph_Height)));
                    e.Graphics.DrawLine(Pens.Black, new Point(Convert.ToInt32(Graph_Xpos), MyPoint.Y), new Point(Convert.ToInt32(Graph_Xpos + Graph_Width), MyPoint.Y));
                }
            }
        }

        /// <summary>
        /// Redraws the control when the control's attributes change
        /// </summary>
        private void RepaintGraph()
        {
            // A zero-sized client area, such as inside a minimized form, cannot hold a bitmap.
            // Nothing is redrawn and flagRedrawbmpDiagram stays as it was for the next call.
            if ((ClientRectangle.Width == 0) | (ClientRectangle.Height == 0))
            {
                return;
            }

            if (!fControlLoaded)
            {
                return;
            }

            // Bitmaps
            if (flagRedrawbmpDiagram)
            {
                // The base layer is recreated at the current client size, and the old one is
                // disposed first.
                if (bmpBaseDiagram != null)
                    bmpBaseDiagram.Dispose();
                bmpBaseDiagram = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
                Graphics gb = Graphics.FromImage(bmpBaseDiagram);
                gb.Clear(vBackColor);

                // When hidden, the freshly cleared bitmap is kept and the flag stays true, so the
                // next RepaintGraph does the full render.
                if (!Visible)
                {
                    gb.Dispose();
                    return;
                }

                // Txt sizes
                if (Zoom_ScaleFactor == 1)
                    txtWidth = gb.MeasureString("0.9", vTextFont).Width;
                else
                {
                    // While zoomed, the y labels may need more decimals. The step is a ninth of
                    // the visible height, and its decimal count, capped at 3, selects a sample
                    // string whose width reserves the left margin; a count of 2, for example,
                    // measures "0.01".
                    float step = (GraphData_Yend - GraphData_Yini) / 9;
                    int cd = CountDecimals(step);

                    if (cd > 3)
                        cd = 3;

                    txtWidth = gb.MeasureString((1 / System.Math.Pow(10, cd)).ToString(), vTextFont).Width;
                }

                // The label height sets the top margin (half a label, so the top tick label fits)
                // and the room left below the plot for the x labels.
                txtHeight = gb.MeasureString("0.9", vTextFont).Height;

                // Graphics location
                Graph_Xpos = txtWidth + 3;
                // The left margin is one label width plus 3 pixels and the top margin half a label
                // height. The plot width leaves half a label on the right so the last x label,
                // centred on the edge, still fits; the height leaves one label plus 2 pixels at
                // the bottom. Example: client 500x400 with 20x12 labels gives Graph_Xpos 23,
                // Graph_Ypos 6, Graph_Width 467 and Graph_Height 380.
                Graph_Ypos = txtHeight / 2;

                // Width and height of the diagram
                Graph_Width = ClientRectangle.Width - Graph_Xpos - txtWidth / 2;
                Graph_Height = ClientRectangle.Height - Graph_Ypos - txtHeight - 2;

                // For each pixel increment the X and Y values ...
                float sstepX = (GraphData_Xend - GraphData_Xini) / Graph_Width;
                // Chart units covered by one pixel. CalculateDiagram advances x and y by these
                // steps, so it takes about one sample per pixel. Example: a width of 0.8 across
                // 467 pixels gives about 0.00171 per pixel.
                float sstepY = (GraphData_Yend - GraphData_Yini) / Graph_Height;

                // Watermark
                Font font = new Font("Arial", 13 * Graph_Width / 200, FontStyle.Bold);
                // The watermark font grows with the plot width at 13 points per 200 pixels, so a
                // 400-pixel plot uses 26 points.
                Brush colorBrush;

                // The background is packed into one 24-bit number and compared with mid grey
                // 0x808080, which mostly tests the red channel. Darker backgrounds get a watermark
                // 5% brighter and lighter ones a watermark 5% darker, so it stays faint either
                // way.
                if (((vBackColor.R * 65536) + (vBackColor.G * 256) + vBackColor.B) < (128 * 65536 + 128 * 256 + 128))
                {
                    colorBrush = new SolidBrush(GetColorVariation(vBackColor, 5));
                }
                else
                {
                    colorBrush = new SolidBrush(GetColorVariation(vBackColor, -5));
                }

                // Graph_Ypos + Graph_Height - 0.98 * Graph_Height - 1 puts the text 2% of the plot
                // height below the plot's top edge, minus one pixel, 5 pixels in from the left.
                gb.DrawString("Altelix Enterprises Ltd.", font, colorBrush, Convert.ToSingle(Graph_Xpos + 5), Convert.ToSingle(Graph_Ypos + Graph_Height - 0.98 * Graph_Height - 1));

                font.Dispose();
                colorBrush.Dispose();

                // Coordinates box
                RepositionCoordinatesBox(gb);

                // Lock the base bitmap for pixel access
                LockBitmapLib.clsLockBitmap ImgDiag = new LockBitmapLib.clsLockBitmap(bmpBaseDiagram);
                // Direct pixel access for the render. The bitmap stays locked until both worker
                // threads have joined.
                ImgDiag.LockBits();

                // Narrows the y range to where the shape and the visible window overlap, and caps
                // x on the right the same way. The left bound of each row comes from GetXStart
                // instead.
                float yStart = yMinDiag;
                float yEnd = yMaxDiag;
                float xEnd = xMaxDiag;

                if (GraphData_Yini > yStart)
                {
                    yStart = GraphData_Yini;
                }

                if (GraphData_Yend < yEnd)
                {
                    yEnd = GraphData_Yend;
                }

                if (GraphData_Xend < xEnd)
                {
                    xEnd = GraphData_Xend;
                }

                // Splits the rows at the midpoint between two threads so the two halves render in
                // parallel. Each thread writes the pixels of its own y range; the row at yHalf may
                // be visited by both.
                float yHalf = ((yEnd - yStart) / 2) + yStart;

                Thread[] tcalc = new Thread[2];

                tcalc[0] = new Thread(() => CalculateDiagram(yStart, yHalf, xEnd, sstepY, sstepX, ref ImgDiag)); // Bottom half
                tcalc[1] = new Thread(() => CalculateDiagram(yHalf, yEnd, xEnd, sstepY, sstepX, ref ImgDiag)); // Top half

                for (int j = 0; j < 2; ++j)
                {
                    tcalc[j].Start();
                }

                // Join waits for both halves to finish before UnlockBits is called and the grid is
                // drawn over the result.
                for (int j = 0; j < 2; ++j)
                {
                    tcalc[j].Join();
                }

                ImgDiag.UnlockBits();

                // Grid
                if (vShowGrid)
                {
                    // The grid is baked into the base layer, so it lies under every overlay drawn
                    // in the second stage.
                    Plot_Grid(ref gb);
                }

                gb.Dispose();
                // Only a complete rebuild reaches this point and clears the flag.
                flagRedrawbmpDiagram = false;
            }

            // The visible image is composed in a new bitmap. The old one stays assigned to
            // BackgroundImage until the new one replaces it, and only then is it disposed.
            Bitmap OldDiagram = bmpDiagram;
            bmpDiagram = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            Graphics g = Graphics.FromImage(bmpDiagram);
            // Layers are drawn bottom to top: base, edges, vectors, gamut, locus. The margins are
            // then wiped to BackColor, which cuts off anything plotted beyond the window. Axes,
            // wavelength ticks and the label patch are drawn after the wipe, because their labels
            // sit in or near the margins.
            g.Clear(BackColor);

            // 1. Diagram -> copy filled base diagram to bmpDiagram
            Plot_BaseDiagram(ref g);

            // 2. Edges
            if (vShowEdges)
            {
                Plot_ChartEdges(ref g);
            }

            // 3. Vectors
            if (vShowVectors)
            {
                Plot_Vectors(ref g);
            }

            // 3. Polygon
            if (vGamutEnabled)
            {
                Plot_Gamut(ref g);
            }

            // 5. Planckian locus
            if (vShowPlanckianLocus)
            {
                Plot_PlanckianLocus(ref g);
            }

            // 6. Clear diagram outbounds
            DrawClearDiagramOutbounds(ref g);

            // 7. Axis
            Plot_Axis(ref g);

            // 8. Wavelengths
            if (vShowWavelengths)
            {
                Plot_Wavelengths(ref g);
            }

            // 9. Coordinates backmerker
            Plot_CoordinatesBackground(ref g, ref bmpBaseDiagram);

            // 10. Reposition markers
            RepositionMarkers();

            // Hands the composed image to the control as its background. The previous bitmap is
            // disposed only after the swap, so the control does not keep a disposed image.
            BackgroundImage = bmpDiagram;
            if (OldDiagram != null)
                OldDiagram.Dispose();

            g.Dispose();

            // The crosshair position may be stale after a layout change, so it is cleared; it
            // reappears on the next mouse move.
            if (ReferenceLines_Enabled)
            {
                ClearReferenceLines();
            }

            // Refresh repaints at once, so OnPaint and the Paint handler draw the shadows and
            // overlays over the new background.
            Refresh();
        }

        /// <summary>
        /// Repositions the box where the reference lines are drawed
        /// </summary>
        private void RepositionCoordinatesBox(Graphics gb = null)
        {
            // When called without a Graphics, as from MouseMove, a temporary one is created on the
            // base bitmap only to measure text and is disposed at the end. A Graphics supplied by
            // the caller is left open.
            Graphics OwnGraphics = null;
            if (gb == null) gb = OwnGraphics = Graphics.FromImage(bmpBaseDiagram);

            // The box is 1.1 times a sample line wide and 3.1 lines plus 2 pixels high, enough for
            // the x, y and optional [name] lines that ShowCoordinatesBox writes.
            SizeF DrawPoint = gb.MeasureString("x: 0.1234 ", lblCoords.Font);
            lblCoords.Size = new Size((int)(DrawPoint.Width * 1.1), (int)(DrawPoint.Height * 3.1) + 2);

            // On the right, the box's right edge meets the plot's right edge; on the left, the box
            // sits 5 pixels in. In both cases it is 5 pixels below the plot top.
            if (LegendPosition == eLegendPosition.RIGHT)
            {
                lblCoords.Location = new Point((int)(Graph_Xpos + Graph_Width - lblCoords.Size.Width), (int)(Graph_Ypos + 5));
            }
            else
            {
                lblCoords.Location = new Point((int)(Graph_Xpos + 5), (int)(Graph_Ypos + 5));
            }

            if (OwnGraphics != null)
                OwnGraphics.Dispose();
        }

        /// <summary>
        /// Calculates the NTSC diagram colors
        /// </summary>
        private void CalculateDiagram(float yStart, float yEnd, float xEnd, float sstepY, float sstepX, ref clsLockBitmap pBitmap)
        {
            // Renders rows yStart..yEnd of the coloured shape into pBitmap. For each row it maps y
            // to a pixel row, starts x at GetXStart raised to the window's left edge, and steps
            // one pixel at a time up to xEnd. Each point IsCoorOnDiagram accepts is painted with
            // the normalised xyToRGB colour. pBlack records that the row has entered the shape.
            float y, x, dy, sx, ax, ay;
            Boolean pBlack = false;
            // Pixels per chart unit on each axis. This is the same mapping the Plot_* methods use,
            // so the rendered pixels line up with the overlays.
            ax = Graph_Width / (GraphData_Xend - GraphData_Xini);
            ay = Graph_Height / (GraphData_Yend - GraphData_Yini);

            for (y = yStart; y <= yEnd; y += sstepY)
            {
                pBlack = false;
                // Screen row for y: the plot bottom is y = GraphData_Yini, and rows move up the
                // screen as y grows.
                dy = Graph_Ypos + Graph_Height - (y - GraphData_Yini) * ay;

                sx = GetXStart(y);
                if (GraphData_Xini > sx)
                {
                    sx = GraphData_Xini;
                }

                for (x = sx; x <= xEnd; x += sstepX)
                {
                    if (IsCoorOnDiagram(x, y))
                    {
                        sRGB pRGB = xyToRGB(x, y);
                        pBlack = true;

                        // Negative channels are clipped to 0 before scaling. NormalizeRGB then
                        // stretches the largest channel to 255, so brightness stays at its top and
                        // only the channel ratios vary across the shape.
                        if (pRGB.Red < 0)
                        {
                            pRGB.Red = 0;
                        }

                        if (pRGB.Green < 0)
                        {
                            pRGB.Green = 0;
                        }

                        if (pRGB.Blue < 0)
                        {
                            pRGB.Blue = 0;
                        }

                        NormalizeRGB(ref pRGB.Red, ref pRGB.Green, ref pRGB.Blue);

                        // The pixel x uses the same linear map as the overlays, and
                        // Convert.ToInt32 rounds to the nearest pixel, with ties going to the even
                        // value.
                        pBitmap.SetPixel(
                            Convert.ToInt32(Graph_Xpos + (x - GraphData_Xini) * ax),
                            Convert.ToInt32(dy),
                            Color.FromArgb(Convert.ToInt32(pRGB.Red), Convert.ToInt32(pRGB.Green), Convert.ToInt32(pRGB.Blue)));
                    }
                    else if (pBlack)
                    {
                        // Leaving the shape after being inside ends the row. Points before the
                        // first inside one are skipped without stopping.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Control's mouse up event: Saves the current x, y coordinates
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Stores the chart coordinates under the pointer, or -1,-1 outside the range, for
            // CurrentX and CurrentY before base.OnMouseUp raises MouseUp to the handlers.
            vCurrentXY = GetXY(e.X, e.Y);

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Control's mouse down event: Saves the current x, y coordinates
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The same for presses, so CurrentX and CurrentY read inside a MouseDown handler
            // already reflect this click.
            vCurrentXY = GetXY(e.X, e.Y);

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Control's size changes: Graph repainting
        /// </summary>
        private void CIEchartCtrl_Resize(object sender, EventArgs e)
        {
            // Resizes are ignored when there is no parent form or the form is minimized. Otherwise
            // the base layer must be rebuilt at the new size.
            if (Parent != null)
            {
                Form f = Parent.FindForm();

                if (f == null)
                {
                    return;
                }

                if (f.WindowState != FormWindowState.Minimized)
                {
                    flagRedrawbmpDiagram = true;
                    RepaintGraph();
                }
            }
        }

        /// <summary>
        /// Control's mouse down event: Enables Zooming and Measuring functions
        /// </summary>
        private void CIEchartCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            // The left button handles three modes in order. A running measurement is finished: a
            // message box shows both points and the distances, then measuring stops. With
            // ControlKeyPressed, a new measurement starts at the click. Otherwise a zoom drag
            // starts if another zoom step is still allowed. The right button only clears the
            // crosshair position.
            if (e.Button == MouseButtons.Left)
            {
                if (Measure_Running)
                {
                    // Pixels are converted to chart coordinates without the rounding or range
                    // checks that GetXY applies.
                    PointF PUL = CartesianPoint2CIEPoint(Measure_P1);
                    PointF PDR = CartesianPoint2CIEPoint(Measure_P2);

                    MessageBox.Show(this,
                        "P1: " + PUL.X.ToString("0.0000") + ", " + PUL.Y.ToString("0.0000") + Environment.NewLine +
                        "P2: " + PDR.X.ToString("0.0000") + ", " + PDR.Y.ToString("0.0000") + Environment.NewLine + Environment.NewLine +
                        "Disatances: " + Environment.NewLine + Measure_GetDistanceInfo(),
                        "Distance between points",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

                    Measure_Stop();
                    Invalidate();
                }
                else if (fControlKey) // Measure (measure mode has not been started yet)
                {
                    if (!Measure_Running)
                    {
                        Measure_Start(e.Location);
                    }
                }
                else if ((Zoom_ScaleFactor - Zoom_ScaleStep) > Zoom_MaxScaleFactor) // Zoom
                {
                    // Zoom_P2 starts empty, so no frame is drawn and a click without a drag does
                    // not zoom.
                    Zoom_P1 = e.Location;
                    Zoom_P2 = Point.Empty;
                    Zoom_Selecting = true;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (ReferenceLines_Enabled)
                {
                    ClearReferenceLines();
                }
            }
        }

        /// <summary>
        /// Control's mouse up event: Ends the Zooming selection and repaints the graph
        /// </summary>
        private void CIEchartCtrl_MouseUp(object sender, MouseEventArgs e)
        {
            if (Zoom_Selecting)
            {
                // A drag zooms only when both sides of the frame are at least 5 pixels, which
                // discards plain clicks and small slips.
                Boolean RepaintFlag = false;

                // Calculate new axis
                if (
                    (Zoom_P1 != Zoom_P2) &&
                    (Zoom_P2 != Point.Empty) &&
                    ((Math.Abs(Zoom_P1.X - Zoom_P2.X) >= 5) && (Math.Abs(Zoom_P1.Y - Zoom_P2.Y) >= 5)))
                {

                    // At scale 1 the current window is taken as the full view; otherwise the
                    // current window is used. The frame's pixel edges are mapped into it, with y
                    // flipped. Example: full view, Graph_Xpos 23, Graph_Width 467, frame x from
                    // 140 to 257: Xini = 0.8 * 117 / 467 ≈ 0.2004 and Xend = 0.8 * 234 / 467 ≈
                    // 0.4009, so the scale factor becomes about 0.2505.
                    float old_width = (Zoom_ScaleFactor == 1 ? (float)0.8 : GraphData_Xend - GraphData_Xini);
                    float old_height = (Zoom_ScaleFactor == 1 ? (float)0.9 : GraphData_Yend - GraphData_Yini);
                    float old_x1 = (Zoom_ScaleFactor == 1 ? 0 : GraphData_Xini);
                    float old_y1 = (Zoom_ScaleFactor == 1 ? 0 : GraphData_Yini);

                    GraphData_Xini = old_x1 + old_width * ((Convert.ToSingle(Math.Min(Zoom_P1.X, Zoom_P2.X)) - Graph_Xpos) / Graph_Width);
                    GraphData_Xend = old_x1 + old_width * ((Convert.ToSingle(Math.Max(Zoom_P1.X, Zoom_P2.X)) - Graph_Xpos) / Graph_Width);

                    GraphData_Yini = old_y1 + old_height * ((Graph_Ypos + Graph_Height - Convert.ToSingle(Math.Max(Zoom_P1.Y, Zoom_P2.Y))) / Graph_Height);
                    GraphData_Yend = old_y1 + old_height * ((Graph_Ypos + Graph_Height - Convert.ToSingle(Math.Min(Zoom_P1.Y, Zoom_P2.Y))) / Graph_Height);

                    flagRedrawbmpDiagram = true;
                    // The scale factor comes from the new width alone. The aspect correction in
                    // MouseMove keeps the frame's height proportional to its width.
                    Zoom_ScaleFactor = (GraphData_Xend - GraphData_Xini) / (float)0.8;
                    RepaintFlag = true;
                }

                // Resets the drag so the next press starts a fresh frame. The repaint that follows
                // also removes the dashed frame.
                Zoom_P1 = Point.Empty;
                Zoom_P2 = Point.Empty;
                Zoom_Selecting = false;

                if (RepaintFlag)
                {
                    RepaintGraph();
                }
            }
        }

        /// <summary>
        /// Control's mouse whell event: Zooms-in and -out.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Wheel up zooms in and wheel down zooms out, one Zoom_ScaleStep per event. The point
            // under the cursor becomes the chart point MyGraphX, MyGraphY, and the new window
            // starts at MyGraphX * (1 - factor), MyGraphY * (1 - factor), with its size fixed at
            // 0.8 * factor by 0.9 * factor.
            Boolean RepaintFlag = false;

            if (e.Delta > 0)
            {
                // Zooms in only while one more step keeps the factor above Zoom_MaxScaleFactor.
                // Starting from 1 the factor runs 0.92, 0.84 and so on down to about 0.04, after
                // which 0.04 - 0.08 fails the test.
                if ((Zoom_ScaleFactor - Zoom_ScaleStep) > Zoom_MaxScaleFactor)
                {
                    RepaintFlag = true;
                    Zoom_ScaleFactor -= Zoom_ScaleStep;

                    float deltax = (e.X - Graph_Xpos) / (Graph_Width);
                    float deltay = (Graph_Height - e.Y + Graph_Ypos) / (Graph_Height);

                    float MyGraphX = GraphData_Xini + deltax * (GraphData_Xend - GraphData_Xini);
                    float MyGraphY = GraphData_Yini + deltay * (GraphData_Yend - GraphData_Yini);

                    // Example: full view with the cursor at the plot centre gives MyGraphX = 0.4.
                    // With a factor of 0.92, Xini = 0.4 - 0.368 = 0.032, and Xend is set below to
                    // 0.032 + 0.736 = 0.768.
                    GraphData_Xini = MyGraphX - MyGraphX * Zoom_ScaleFactor;
                    GraphData_Yini = MyGraphY - MyGraphY * Zoom_ScaleFactor;
                }
            }
            else if ((e.Delta < 0) && (Zoom_ScaleFactor <= 1))
            {
                // Zooming out is allowed while the factor is at most 1, and the factor is capped
                // at 1. At that cap Xini and Yini become MyGraphX - MyGraphX = 0, which restores
                // the full view.
                RepaintFlag = true;
                Zoom_ScaleFactor += Zoom_ScaleStep;

                if (Zoom_ScaleFactor > 1)
                {
                    Zoom_ScaleFactor = (float)1.0;
                }

                float deltax = (e.X - Graph_Xpos) / (Graph_Width);
                float deltay = (Graph_Height - e.Y + Graph_Ypos) / (Graph_Height);

                float MyGraphX = GraphData_Xini + deltax * (GraphData_Xend - GraphData_Xini);
                float MyGraphY = GraphData_Yini + deltay * (GraphData_Yend - GraphData_Yini);

                GraphData_Xini = MyGraphX - MyGraphX * Zoom_ScaleFactor;
                GraphData_Yini = MyGraphY - MyGraphY * Zoom_ScaleFactor;
            }

            if (RepaintFlag)
            {
                // The end of the window follows from its start and the factor in both branches,
                // keeping the 8:9 shape of the full view.
                float zoomWidth = (float)0.8 * Zoom_ScaleFactor;
                float zoomHeight = (float)0.9 * Zoom_ScaleFactor;
                GraphData_Xend = GraphData_Xini + zoomWidth;
                GraphData_Yend = GraphData_Yini + zoomHeight;

                // Repaint graph
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Control's mouse move event: Displays measure lines and markers shadows
        /// </summary>
        private void CIEchartCtrl_MouseMove(object sender, MouseEventArgs e)
        {
            // Each move can update three things: the coordinates readout with the crosshair
            // position, the zoom frame corner, and the measurement end point. A single Invalidate
            // then lets the Paint handler redraw whichever overlay applies.
            Boolean FlagRepaint = false;
            Point MyPoint;

            if (ReferenceLines_Enabled)
            {
                // Get cursor's coordinates
                MyPoint = e.Location;

                // Get cursor's position in terms of graph coordinates
                var coords = GetXY(e.X, e.Y);

                // GetXY returns -1 when the pointer maps outside the chart range, and that case is
                // shown as dashes.
                if (coords.x == -1)
                {
                    lblCoords.Text = "x: -" + "\ny: -";
                }
                else
                {
                    lblCoords.Text = "x: " + coords.x.ToString() + "\ny: " + coords.y.ToString();
                }

                lblCoords.Visible = true;

                ReferenceLine_Pos = MyPoint;
                FlagRepaint = true;

                // When the pointer comes within 3 pixels of the readout box, the box jumps to the
                // other top corner. A full recompose follows, because the lightened patch behind
                // the box is part of the background image.
                if ((e.X >= lblCoords.Left - 3) && (e.X <= lblCoords.Left + lblCoords.Width + 3) && (e.Y >= lblCoords.Top - 3) && (e.Y <= lblCoords.Top + lblCoords.Height + 3))
                {
                    if (LegendPosition == eLegendPosition.RIGHT)
                    {
                        LegendPosition = eLegendPosition.LEFT;
                    }
                    else
                    {
                        LegendPosition = eLegendPosition.RIGHT;
                    }

                    RepositionCoordinatesBox();
                    RepaintGraph();
                }
            }
            else
            {
                ReferenceLine_Pos = Point.Empty;
            }

            if (Zoom_Selecting)
            {
                // Zoom box
                MyPoint = e.Location;

                // The frame corner is clamped to the plot area before the aspect correction.
                if (MyPoint.X < Graph_Xpos)
                {
                    MyPoint.X = (Int32)Graph_Xpos;
                }

                if (MyPoint.X > (Graph_Xpos + Graph_Width))
                {
                    MyPoint.X = (Int32)(Graph_Xpos + Graph_Width);
                }

                if (MyPoint.Y < Graph_Ypos)
                {
                    MyPoint.Y = (Int32)Graph_Ypos;
                }

                if (MyPoint.Y > (Graph_Ypos + Graph_Height))
                {
                    MyPoint.Y = (Int32)(Graph_Ypos + Graph_Height);
                }

                // Aspect correction: the smaller of the two drag distances decides the size, and
                // the other coordinate is recomputed so the frame's pixel width and height keep
                // the ratio 0.8 to 0.9. Example: start (100,100), pointer (160,120): the x drag of
                // 60 is not smaller than the y drag of 20, so x becomes 100 + round(20 / 0.9 *
                // 0.8) = 118 and the corner is (118,120).
                if (Math.Abs(MyPoint.X - Zoom_P1.X) < Math.Abs(MyPoint.Y - Zoom_P1.Y))
                {
                    if (MyPoint.Y < Zoom_P1.Y)
                    {
                        MyPoint.Y = Zoom_P1.Y - (Int32)Math.Round(Math.Abs(Convert.ToSingle(MyPoint.X - Zoom_P1.X)) / (float)0.8 * (float)0.9);
                    }
                    else
                    {
                        MyPoint.Y = Zoom_P1.Y + (Int32)Math.Round(Math.Abs(Convert.ToSingle(MyPoint.X - Zoom_P1.X)) / (float)0.8 * (float)0.9);
                    }
                }
                else
                {
                    if (MyPoint.X < Zoom_P1.X)
                    {
                        MyPoint.X = Zoom_P1.X - (Int32)Math.Round(Math.Abs(Convert.ToSingle(MyPoint.Y - Zoom_P1.Y)) / (float)0.9 * (float)0.8);
                    }
                    else
                    {
                        MyPoint.X = Zoom_P1.X + (Int32)Math.Round(Math.Abs(Convert.ToSingle(MyPoint.Y - Zoom_P1.Y)) / (float)0.9 * (float)0.8);
                    }
                }

                Zoom_P2 = MyPoint;
                FlagRepaint = true;
            }

            if (Measure_Running)
            {
                // Measure line
                MyPoint = e.Location;

                // The measurement end follows the pointer but stays inside the plot area.
                if (MyPoint.X < Graph_Xpos)
                {
                    MyPoint.X = (Int32)Graph_Xpos;
                }

                if (MyPoint.X > (Graph_Xpos + Graph_Width))
                {
                    MyPoint.X = (Int32)(Graph_Xpos + Graph_Width);
                }

                if (MyPoint.Y < Graph_Ypos)
                {
                    MyPoint.Y = (Int32)Graph_Ypos;
                }

                if (MyPoint.Y > (Graph_Ypos + Graph_Height))
                {
                    MyPoint.Y = (Int32)(Graph_Ypos + Graph_Height);
                }

                Measure_P2 = MyPoint;
                FlagRepaint = true;
            }

            // Repaint graph
            if (FlagRepaint)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Draws the zooming rectangle
        /// </summary>
        private void DrawZoomRectangle(Point p1, Point p2, Graphics g)
        {
            // Builds a normalised rectangle from two corners given in any order, because
            // DrawRectangle needs a non-negative width and height. The rectangle is drawn with a
            // dash of 3 pixels on and 3 pixels off.
            Rectangle MyReversibleRectangle = new Rectangle();

            if (p1.X < p2.X)
            {
                MyReversibleRectangle.X = p1.X;
                MyReversibleRectangle.Width = p2.X - p1.X;
            }
            else
            {
                MyReversibleRectangle.X = p2.X;
                MyReversibleRectangle.Width = p1.X - p2.X;
            }

            if (p1.Y < p2.Y)
            {
                MyReversibleRectangle.Y = p1.Y;
                MyReversibleRectangle.Height = p2.Y - p1.Y;
            }
            else
            {
                MyReversibleRectangle.Y = p2.Y;
                MyReversibleRectangle.Height = p1.Y - p2.Y;
            }

            Pen MyPen = new Pen(Brushes.Black, 1.0f);
            MyPen.DashPattern = new float[] { 3.0f, 3.0f };

            g.DrawRectangle(MyPen, MyReversibleRectangle);
            MyPen.Dispose();
        }

        /// <summary>
        /// Draws the measure line between positions p1 and p2
        /// </summary>
        private void DrawMeasureLine(Graphics g)
        {
            // Draws the segment between the measurement points, then a short leader from P2: 5
            // pixels diagonally, then up one text height to the distance text. The text goes right
            // of P2 when the line runs rightward and left of it otherwise, in the Planckian locus
            // colour.
            Point pUL = Measure_P1;
            Point pDR = Measure_P2;

            Pen MyBlackPen = new Pen(Brushes.Black, 1.0f);
            Pen LocusPen = new Pen(vPlanckianLocusColor);
            Brush LocusBrush = new SolidBrush(vPlanckianLocusColor);

            // Line
            g.DrawLine(MyBlackPen, pUL, pDR);

            // Distance info
            string distInfo = Measure_GetDistanceInfo();
            // The text is measured with the control's Font, the same font used to draw it below,
            // so the leader matches the text box.
            SizeF strSize = g.MeasureString(distInfo, Font);

            if (pDR.X > pUL.X)
            {
                PointF strSt = new PointF(pDR.X + 7, pDR.Y - strSize.Height - 5);
                g.DrawLine(LocusPen, pDR, new Point(pDR.X + 5, pDR.Y - 5));
                g.DrawLine(LocusPen, new Point(pDR.X + 5, pDR.Y - (int)strSize.Height - 5), new Point(pDR.X + 5, pDR.Y - 5));
                g.DrawString(distInfo, Font, LocusBrush, strSt);
            }
            else
            {
                PointF strSt = new PointF(pDR.X - strSize.Width - 7, pDR.Y - strSize.Height - 5);
                g.DrawLine(LocusPen, pDR, new Point(pDR.X - 5, pDR.Y - 5));
                g.DrawLine(LocusPen, new Point(pDR.X - 5, pDR.Y - (int)strSize.Height - 5), new Point(pDR.X - 5, pDR.Y - 5));
                g.DrawString(distInfo, Font, LocusBrush, strSt);
            }

            MyBlackPen.Dispose();
            LocusPen.Dispose();
            LocusBrush.Dispose();
        }

        /// <summary>
        /// Draws zooming rectangle
        /// </summary>
        private void DrawReversibleRectangle(Point p1, Point p2)
        {
            // ControlPaint.DrawReversibleFrame works in screen coordinates and inverts pixels, so
            // both corners are converted with PointToScreen, and drawing the same frame twice
            // restores the screen.
            Rectangle MyReversibleRectangle = new Rectangle();

            p1 = this.PointToScreen(p1);
            p2 = this.PointToScreen(p2);

            if (p1.X < p2.X)
            {
                MyReversibleRectangle.X = p1.X;
                MyReversibleRectangle.Width = p2.X - p1.X;
            }
            else
            {
                MyReversibleRectangle.X = p2.X;
                MyReversibleRectangle.Width = p1.X - p2.X;
            }

            if (p1.Y < p2.Y)
            {
                MyReversibleRectangle.Y = p1.Y;
                MyReversibleRectangle.Height = p2.Y - p1.Y;
            }
            else
            {
                MyReversibleRectangle.Y = p2.Y;
                MyReversibleRectangle.Height = p1.Y - p2.Y;
            }

            ControlPaint.DrawReversibleFrame(MyReversibleRectangle, Color.Black, FrameStyle.Dashed);
        }

        /// <summary>
        /// Clears away the indicator lines of the cursor position
        /// </summary>
        private void ClearReferenceLines()
        {
            // Point.Empty is the no-crosshair value that the Paint handler checks. Nothing is
            // repainted here, so the lines stay on screen until the next paint.
            ReferenceLine_Pos = Point.Empty;
        }

        /// <summary>
        /// Colours the measure line between positions p1 and p2 
        /// </summary>
        private void DrawReversibleLine(Point p1, Point p2)
        {
            // ControlPaint.DrawReversibleLine also expects screen coordinates, so the client
            // points are converted first.
            p1 = this.PointToScreen(p1);
            p2 = this.PointToScreen(p2);

            ControlPaint.DrawReversibleLine(p1, p2, Color.Red);
        }

        /// <summary>
        /// Paints the bitmap base diagram
        /// </summary>
        private void Plot_BaseDiagram(ref Graphics g)
        {
            // When enabled, the base layer is copied 1:1 at the origin; both bitmaps have the
            // client size.
            if (Enabled)
            {
                g.DrawImageUnscaled(bmpBaseDiagram, 0, 0);
            }
            else
            {
                // For the disabled look, a ColorMatrix with Matrix33 = 0.35 scales alpha to 35%
                // and leaves the colours alone, so the shape appears faded over the cleared
                // background.
                ColorMatrix cm = new ColorMatrix();
                // Set Alpha -> cm(Matrix33, 1, 4) = 0.35!
                cm.Matrix33 = (float)0.35;

                ImageAttributes ia = new ImageAttributes();
                ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                g.DrawImage(bmpBaseDiagram, new Rectangle(0, 0, bmpDiagram.Width, bmpDiagram.Height), 0, 0, bmpBaseDiagram.Width, bmpBaseDiagram.Height, GraphicsUnit.Pixel, ia);
            }
        }

        /// <summary>
        /// Draws the coordinate's background matrix
        /// </summary>
        private void Plot_CoordinatesBackground(ref Graphics g, ref Bitmap ImgOrig)
        {
            // Builds the translucent panel behind the coordinates label. A white bitmap of the
            // label's size is created, the base layer is cut out at the label's bounds, CopyAlpha
            // sets each cut-out pixel to white with alpha 160, and the result is drawn at the
            // label's location. The label rectangle must lie inside the base bitmap, or Clone
            // throws.
            Bitmap ImgBack = new Bitmap(lblCoords.Size.Width, lblCoords.Size.Height);
            Graphics gb = Graphics.FromImage(ImgBack);
            gb.Clear(Color.White);

            Bitmap ImgZone = ImgOrig.Clone(new Rectangle(lblCoords.Left, lblCoords.Top, lblCoords.Size.Width, lblCoords.Size.Height), ImgOrig.PixelFormat);
            Graphics gb2 = Graphics.FromImage(ImgZone);

            // Copy with transparency
            CopyAlpha(ref ImgZone, ref ImgBack, 160);

            g.DrawImageUnscaled(ImgZone, lblCoords.Location);

            gb.Dispose();
            gb2.Dispose();

            ImgBack.Dispose();
            ImgZone.Dispose();
        }

        /// <summary>
        /// Draws the axis lines and the tick labels for the visible window: 8 equal steps along x
        /// and 9 along y, in ForeColor at full alpha, or alpha 110 when disabled. Labels are
        /// rounded to the step's decimal count, capped at 3. X labels are centred under their tick,
        /// and y labels are right-aligned left of the axis.
        /// </summary>
        private void Plot_Axis(ref Graphics g)
        {
            int alpha_level = (Enabled ? 255 : 110);

            Pen pOut = new Pen(Color.FromArgb(alpha_level, vForeColor.R, vForeColor.G, vForeColor.B), (float)1.0);
            Brush brushOut = new SolidBrush(Color.FromArgb(alpha_level, vForeColor.R, vForeColor.G, vForeColor.B));
            g.DrawLine(pOut, Graph_Xpos, Graph_Ypos + Graph_Height, Graph_Xpos + Graph_Width, Graph_Ypos + Graph_Height);

            float aX = Graph_Width / (GraphData_Xend - GraphData_Xini);
            float step = (GraphData_Xend - GraphData_Xini) / 8;
            int cd = CountDecimals(step);

            if (cd > 3)
            {
                cd = 3;
            }

            // Add 0.0001 due to arithmetic rounding errors
            for (float k = GraphData_Xini; k <= GraphData_Xend + (float)0.0001; k += step)
            {
                // Example: the full view has a step of 0.1, which needs 1 decimal, so the labels
                // read 0, 0.1 … 0.8. The rounding also hides float drift such as 0.30000001.
                string k_x = Math.Round(k, cd).ToString();

                if (k == GraphData_Xini)
                {
                    g.DrawString(k_x, vTextFont, brushOut, Convert.ToSingle(((Convert.ToSingle(k) - GraphData_Xini) * aX) + Graph_Xpos - g.MeasureString(k_x, vTextFont).Width / 2), Convert.ToSingle(Graph_Ypos + Graph_Height + 2));
                }
                else
                {
                    g.DrawString(k_x, vTextFont, brushOut, Convert.ToSingle(((Convert.ToSingle(k) - GraphData_Xini) * aX) + Graph_Xpos - g.MeasureString(k_x, vTextFont).Width / 2), Convert.ToSingle(Graph_Ypos + Graph_Height + 2));
                }
            }

            g.DrawLine(pOut, Graph_Xpos, Graph_Ypos, Graph_Xpos, Graph_Ypos + Graph_Height);
            // Y labels go up the plot in 9 steps. Each is placed by flipping its value to a screen
            // row and then lifted half a label height to centre it on the tick.
            float aY = Graph_Height / (GraphData_Yend - GraphData_Yini);
            step = (GraphData_Yend - GraphData_Yini) / 9;
            cd = CountDecimals(step);

            if (cd > 3)
            {
                cd = 3;
            }

            for (float k = GraphData_Yini; k <= GraphData_Yend + 0.0001; k += step)
            {
                string k_y = Math.Round(k, cd).ToString();

                if (k == GraphData_Yini)
                {
                    g.DrawString(k_y, vTextFont, brushOut, Convert.ToSingle(Graph_Xpos - g.MeasureString(k_y, vTextFont).Width - 1), Convert.ToSingle(Graph_Ypos + Graph_Height - (k - GraphData_Yini) * aY - (txtHeight / 2)));
                }
                else
                {
                    g.DrawString(k_y, vTextFont, brushOut, Convert.ToSingle(Graph_Xpos - g.MeasureString(k_y, vTextFont).Width - 1), Convert.ToSingle(Graph_Ypos + Graph_Height - (k - GraphData_Yini) * aY - (txtHeight / 2)));
                }
            }

            pOut.Dispose();
            brushOut.Dispose();
        }

        /// <summary>
        /// Draws dotted grid lines into the base layer at 8 equal divisions across and 9 down the
        /// plot rectangle, matching Plot_Axis's 8 and 9 label steps, so the grid lines up with the
        /// ticks at any zoom. The lines are placed by fractions of the pixel rectangle, not by
        /// chart values, which is why the loops run over 0..0.8 and 0..0.9 in steps of 0.1 and
        /// divide the size by 0.8 or 0.9.
        /// </summary>
        private void Plot_Grid(ref Graphics g)
        {
            // The grid colour is used at alpha 120 with a dash of 1 pixel on and 1 pixel off.
            Pen MyLT = new Pen((Color.FromArgb(120, vGridColor.R, vGridColor.G, vGridColor.B)), (float)1.0);
            float[] dashValues = { 1, 1 };
            MyLT.DashPattern = dashValues;

            Brush brushOut = new SolidBrush(vForeColor);

            float widthDelta = Graph_Width / (float)0.8;
            for (float step = 0; step <= (float)0.8 + (float)0.0001; step += (float)0.10)
            {
                float axisX = Graph_Xpos + (step * widthDelta);
                g.DrawLine(MyLT, axisX, Graph_Ypos, axisX, Graph_Ypos + Graph_Height);
            }

            float heightDelta = Graph_Height / (float)0.9;
            for (float step = 0; step <= (float)0.9; step += (float)0.10)
            {
                float axisX = Graph_Ypos + (step * heightDelta);
                g.DrawLine(MyLT, Graph_Xpos, axisX, Graph_Xpos + Graph_Width, axisX);
            }

            brushOut.Dispose();
            MyLT.Dispose();
        }

        /// <summary>
        /// Plots the chart's edges
        /// </summary>
        private void Plot_ChartEdges(ref Graphics g)
        {
            // The outline pen is ForeColor at alpha 130, or 60 when disabled.
            Pen MyBlackPen = new Pen(Color.FromArgb(Enabled ? 130 : 60, vForeColor.R, vForeColor.G, vForeColor.B), (float)1.0);
            float aX = Graph_Width / (GraphData_Xend - GraphData_Xini);
            float aY = Graph_Height / (GraphData_Yend - GraphData_Yini);

            // Each edge point is joined to the next in table order.
            for (int k = 0; k < xDiag.Length - 1; k++)
            {
                g.DrawLine(MyBlackPen, Graph_Xpos + (xDiag[k] - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (yDiag[k] - GraphData_Yini) * aY, Graph_Xpos + (xDiag[k + 1] - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (yDiag[k + 1] - GraphData_Yini) * aY);
            }

            // Closes the shape from the last edge point back to the first; this is the straight
            // bottom segment.
            g.DrawLine(MyBlackPen, Graph_Xpos + (xDiag[xDiag.Length - 1] - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (yDiag[yDiag.Length - 1] - GraphData_Yini) * aY, Graph_Xpos + (xDiag[0] - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (yDiag[0] - GraphData_Yini) * aY);

            MyBlackPen.Dispose();
        }

        /// <summary>
        /// Plots the chart's vectors
        /// </summary>
        private void Plot_Vectors(ref Graphics g)
        {
            // Each enabled vector is drawn as a polyline through its points. It is closed back to
            // the first point unless the last point already equals it, so callers may pass open or
            // closed outlines.
            if (Vectors.Count() > 0)
            {
                Pen MyBlackPen = new Pen(Color.FromArgb(130, vForeColor.R, vForeColor.G, vForeColor.B), (float)1.0);
                float aX = Graph_Width / (GraphData_Xend - GraphData_Xini);
                float aY = Graph_Height / (GraphData_Yend - GraphData_Yini);

                for (int i = 0; i < Vectors.Count(); i++)
                {
                    if (Vectors[i].Enabled)
                    {
                        for (int k = 0; k < Vectors[i].Coordinates.Length - 1; k++)
                        {
                            g.DrawLine(MyBlackPen, Graph_Xpos + (Vectors[i].Coordinates[k].x - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (Vectors[i].Coordinates[k].y - GraphData_Yini) * aY, Graph_Xpos + (Vectors[i].Coordinates[k + 1].x - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (Vectors[i].Coordinates[k + 1].y - GraphData_Yini) * aY);
                        }

                        if (Vectors[i].Coordinates[Vectors[i].Coordinates.Length - 1].x != Vectors[i].Coordinates[0].x || Vectors[i].Coordinates[Vectors[i].Coordinates.Length - 1].y != Vectors[i].Coordinates[0].y)
                        {
                            g.DrawLine(MyBlackPen, Graph_Xpos + (Vectors[i].Coordinates[Vectors[i].Coordinates.Length - 1].x - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (Vectors[i].Coordinates[Vectors[i].Coordinates.Length - 1].y - GraphData_Yini) * aY, Graph_Xpos + (Vectors[i].Coordinates[0].x - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (Vectors[i].Coordinates[0].y - GraphData_Yini) * aY);
                        }
                    }

                }

                MyBlackPen.Dispose();
            }
        }

        /// <summary>
        /// Plots the current gamut
        /// </summary>
        private void Plot_Gamut(ref Graphics g)
        {
            // Draws the three SetGamut vertices as a white anti-aliased triangle. After the loop k
            // is 2, so the last line joins vertex 2 back to vertex 0. Smoothing is reset
            // afterwards because the same Graphics draws the later layers.
            if (vGamutEnabled)
            {
                Pen MyBlackPen = new Pen(Color.White, (float)1.0);

                float aX = Graph_Width / (GraphData_Xend - GraphData_Xini);
                float aY = Graph_Height / (GraphData_Yend - GraphData_Yini);

                g.SmoothingMode = SmoothingMode.AntiAlias;

                int k = 0;
                for (k = 0; k < Gamut_Coordinates.Length - 1; k++)
                {
                    g.DrawLine(MyBlackPen, Graph_Xpos + (Gamut_Coordinates[k].x - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (Gamut_Coordinates[k].y - GraphData_Yini) * aY, Graph_Xpos + (Gamut_Coordinates[k + 1].x - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (Gamut_Coordinates[k + 1].y - GraphData_Yini) * aY);
                }

                g.DrawLine(MyBlackPen, Graph_Xpos + (Gamut_Coordinates[k].x - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (Gamut_Coordinates[k].y - GraphData_Yini) * aY, Graph_Xpos + (Gamut_Coordinates[0].x - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (Gamut_Coordinates[0].y - GraphData_Yini) * aY);

                g.SmoothingMode = SmoothingMode.Default;

                MyBlackPen.Dispose();
            }
        }

        /// <summary>
        /// Calculates the Planckian Locus points at the current graph
        /// </summary>
        private void Plot_PlanckianLocus(ref Graphics g)
        {
            // The locus and tick colour gets alpha 255, or 110 when disabled, and a 6-point font
            // is used for the temperature labels.
            int alpha_level = (Enabled ? 255 : 110);
            Pen MyBlackPen = new Pen(Color.FromArgb(alpha_level, vPlanckianLocusColor), (float)1.0);
            Brush BlackTxt = new SolidBrush(Color.FromArgb(alpha_level, vPlanckianLocusColor));
            Font PlckFont = new Font("Arial", 6, FontStyle.Regular);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // First call only: samples the locus every 100 from 2000 to 15000, which is (15000 -
            // 2000) / 100 + 1 = 131 points, matching the array sizes. Each temperature goes
            // through two rational functions that give u and v. Then x = 3u / (2u - 8v + 4) and y
            // = 2v / (2u - 8v + 4) convert them to chart coordinates; this is the inverse of the
            // u,v formulas in DrawPerpendicularCIE1960.
            if (PlanckianLocusX == null)
            {
                PlanckianLocusX = new float[131];
                PlanckianLocusY = new float[131];
                PlanckianLocusCCT = new Int32[131];

                int count1 = 0;
                for (double CCTBase = 2000; CCTBase <= 15000; CCTBase += 100)
                {
                    double p2 = Math.Pow(CCTBase, 2);

                    double u = (0.860117757 + CCTBase * 0.000154118254 + p2 * 0.000000128641212) / (1 + CCTBase * 0.000842420235 + p2 * 0.000000708145163);
                    double v = (0.317398726 + CCTBase * 0.0000422806245 + p2 * 0.0000000420481691) / (1 - CCTBase * 0.0000289741816 + p2 * 0.000000161456053);

                    double m = 2 * u - 8 * v + 4; // For CIE 1931!
                    double x = 3 * u / m;
                    double y = 2 * v / m;

                    PlanckianLocusX[count1] = Convert.ToSingle(x);
                    PlanckianLocusY[count1] = Convert.ToSingle(y);
                    // CCTBase advances by exact multiples of 100 in double, so the stored integers
                    // match the marker temperatures exactly when Array.IndexOf compares them.
                    PlanckianLocusCCT[count1] = Convert.ToInt32(CCTBase);

                    count1++;
                }
            }

            float aX = Graph_Width / (GraphData_Xend - GraphData_Xini);
            float aY = Graph_Height / (GraphData_Yend - GraphData_Yini);

            int Markercount = 0;

            // Segment k..k+1 is drawn when, on each axis separately, at least one of its ends lies
            // strictly inside the window. Segments wholly outside are skipped, and the margin wipe
            // in RepaintGraph trims partial ones. The last sample has no next point, so its flags
            // are computed against its predecessor and serve only the tick test.
            for (int k = 0; k < PlanckianLocusX.Length; k++)
            {
                Boolean FlagX = false;
                Boolean FlagY = false;

                if (k < (PlanckianLocusX.Length - 1))
                {
                    if (((PlanckianLocusX[k] > GraphData_Xini) && (PlanckianLocusX[k] < GraphData_Xend)) || ((PlanckianLocusX[k + 1] > GraphData_Xini) && (PlanckianLocusX[k + 1] < GraphData_Xend)))
                    {
                        FlagX = true;
                    }

                    if (((PlanckianLocusY[k] > GraphData_Yini) && (PlanckianLocusY[k] < GraphData_Yend)) || ((PlanckianLocusY[k + 1] > GraphData_Yini) && (PlanckianLocusY[k + 1] < GraphData_Yend)))
                    {
                        FlagY = true;
                    }

                    if (FlagX && FlagY)
                    {
                        g.DrawLine(MyBlackPen, Graph_Xpos + (PlanckianLocusX[k] - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (PlanckianLocusY[k] - GraphData_Yini) * aY, Graph_Xpos + (PlanckianLocusX[k + 1] - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (PlanckianLocusY[k + 1] - GraphData_Yini) * aY);
                    }
                }
                else
                {
                    if (((PlanckianLocusX[k] > GraphData_Xini) && (PlanckianLocusX[k] < GraphData_Xend)) || ((PlanckianLocusX[k - 1] > GraphData_Xini) && (PlanckianLocusX[k - 1] < GraphData_Xend)))
                    {
                        FlagX = true;
                    }

                    if (((PlanckianLocusY[k] > GraphData_Yini) && (PlanckianLocusY[k] < GraphData_Yend)) || ((PlanckianLocusY[k - 1] > GraphData_Yini) && (PlanckianLocusY[k - 1] < GraphData_Yend)))
                    {
                        FlagY = true;
                    }
                }

                // A tick is drawn at each sample whose temperature appears in
                // PlanckianLocusCCTmarkers. Markercount advances once per matched sample, visible
                // or not, so PlanckianLocusCCTmarkers[Markercount] is the label for this sample as
                // long as both lists are ascending.
                if ((Markercount < PlanckianLocusCCTmarkers.Length) && (Array.IndexOf(PlanckianLocusCCTmarkers, PlanckianLocusCCT[k]) != -1))
                {
                    if (FlagX && FlagY)
                    {
                        // Markers lines
                        float x1 = 0, y1 = 0, x2 = 0, y2 = 0;

                        // The tick is perpendicular to the locus at this sample, using the next
                        // sample for the direction. The final sample (15000) uses the previous
                        // one, with RespectToxy2 set so the tick is still centred on the final
                        // point.
                        if (k < (PlanckianLocusX.Length - 1))
                        {
                            DrawPerpendicularCIE1960(PlanckianLocusX[k], PlanckianLocusY[k], PlanckianLocusX[k + 1], PlanckianLocusY[k + 1], ref x1, ref y1, ref x2, ref y2, false);
                        }
                        else
                        {
                            DrawPerpendicularCIE1960(PlanckianLocusX[k - 1], PlanckianLocusY[k - 1], PlanckianLocusX[k], PlanckianLocusY[k], ref x1, ref y1, ref x2, ref y2, true);
                        }

                        g.DrawLine(MyBlackPen, Graph_Xpos + (x1 - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (y1 - GraphData_Yini) * aY, Graph_Xpos + (x2 - GraphData_Xini) * aX, Graph_Ypos + Graph_Height - (y2 - GraphData_Yini) * aY);

                        // Markers info text
                        if (PlanckianLocusCCTmarkers[Markercount] == 2000)
                        {
                            // The 2000 label starts 2 pixels right of the tick's first end. The
                            // other labels end at that point, using their measured width, so they
                            // sit on its left.
                            g.DrawString(PlanckianLocusCCTmarkers[Markercount].ToString(), PlckFont, BlackTxt, Graph_Xpos + (x1 - GraphData_Xini) * aX + 2, Graph_Ypos + Graph_Height - (y1 - GraphData_Yini) * aY - (txtHeight / 2));
                        }
                        else
                        {
                            int strWidth = (int)g.MeasureString(PlanckianLocusCCTmarkers[Markercount].ToString(), PlckFont).Width;
                            g.DrawString(PlanckianLocusCCTmarkers[Markercount].ToString(), PlckFont, BlackTxt, Graph_Xpos + (x1 - GraphData_Xini) * aX - strWidth + 1, Graph_Ypos + Graph_Height - (y1 - GraphData_Yini) * aY - (txtHeight / 2));
                        }

                    }

                    Markercount += 1;
                }
            }

            g.SmoothingMode = SmoothingMode.Default;
            MyBlackPen.Dispose();
            BlackTxt.Dispose();
            PlckFont.Dispose();
        }

        /// <summary>
        /// Draws a rectangle at the both ends of the co-ordinates axis
        /// </summary>
        private void DrawClearDiagramOutbounds(ref Graphics g)
        {
            // Paints the four margins around the plot rectangle with BackColor: the top strip, the
            // left strip, the area right of the plot starting one pixel past its edge, and the
            // area below it starting one pixel past its bottom. This erases any layer drawing that
            // spills past the plot, which happens when zoomed or when lines run beyond the window.
            Brush BrushBack = new SolidBrush(BackColor);

            g.FillRectangle(BrushBack, 0, 0, ClientRectangle.Width, Graph_Ypos);
            g.FillRectangle(BrushBack, 0, 0, Graph_Xpos, ClientRectangle.Height);
            g.FillRectangle(BrushBack, Graph_Xpos + Graph_Width + 1, Graph_Ypos, ClientRectangle.Width - Graph_Width - Graph_Xpos, ClientRectangle.Height);
            g.FillRectangle(BrushBack, 0, Graph_Ypos + Graph_Height + 1, ClientRectangle.Width, ClientRectangle.Height - Graph_Ypos - Graph_Height);
            BrushBack.Dispose();
        }

        /// <summary>
        /// Draws the CIE's co-ordinates co-ordinates around the Temperatures of the planckian locus
        /// </summary>
        private void DrawPerpendicularCIE1960(float x1, float y1, float x2, float y2, ref float rx1, ref float ry1, ref float rx2, ref float ry2, bool RespectToxy2 = false)
        {
            // Perpendicular line to PBB (for equal CCT values) and PRL (on the PBB/PRL)

            // 1. Convert CIE xy to CIE UVW
            // Calculate slope and perpenticular slope of the Planckian Locus point

            float UVW1_u = 4 * x1 / (-2 * x1 + 12 * y1 + 3);
            // Both points are moved to the u,v plane with u = 4x / (-2x + 12y + 3) and v = 6y /
            // (-2x + 12y + 3). The tick ends are built there and converted back to x,y. Example: x
            // = y = 1/3 gives u ≈ 0.2105 and v ≈ 0.3158.
            float UVW1_v = 6 * y1 / (-2 * x1 + 12 * y1 + 3);

            float UVW2_u = 4 * x2 / (-2 * x2 + 12 * y2 + 3);
            float UVW2_v = 6 * y2 / (-2 * x2 + 12 * y2 + 3);

            // 2. Find perpendicular slopes of given XY respect to WU reference
            double Perps = Math.PI / 2 - Math.Atan((UVW2_v - UVW1_v) / (UVW1_u - UVW2_u));

            // 3. Calculate UVW points of intersection corresponding to:
            // distance = 0,025 respect to x2/y2 in case of RespecToxy2 = true or distance = 0.025 respect to x1/y1 in case of RespecToxy2 = false
            float UVW_perp_p1_u;
            float UVW_perp_p1_v;
            float UVW_perp_p2_u;
            float UVW_perp_p2_v;
            // Perps is the segment's direction in u,v turned by 90 degrees: atan((v2 - v1) / (u1 -
            // u2)) is minus the segment's angle, so π/2 minus it is that angle plus π/2. The two
            // tick ends lie 0.025 away along Perps and Perps - π, around the first point, or
            // around the second when RespectToxy2 is set.
            const Double d = (float)0.025; // Distance = 0.025

            if (RespectToxy2)
            {
                UVW_perp_p1_u = Convert.ToSingle(d * Math.Cos(Perps) + UVW2_u);
                UVW_perp_p1_v = Convert.ToSingle(d * Math.Sin(Perps) + UVW2_v);

                UVW_perp_p2_u = Convert.ToSingle(d * Math.Cos(Perps - Math.PI) + UVW2_u);
                UVW_perp_p2_v = Convert.ToSingle(d * Math.Sin(Perps - Math.PI) + UVW2_v);
            }
            else
            {
                UVW_perp_p1_u = Convert.ToSingle(d * Math.Cos(Perps) + UVW1_u);
                UVW_perp_p1_v = Convert.ToSingle(d * Math.Sin(Perps) + UVW1_v);

                UVW_perp_p2_u = Convert.ToSingle(d * Math.Cos(Perps - Math.PI) + UVW1_u);
                UVW_perp_p2_v = Convert.ToSingle(d * Math.Sin(Perps - Math.PI) + UVW1_v);
            }

            // 4. Convert UVW1_p and UVW2_p to CIE xy
            float _1div = 2 * UVW_perp_p1_u - 8 * UVW_perp_p1_v + 4;
            float _2div = 2 * UVW_perp_p2_u - 8 * UVW_perp_p2_v + 4;

            rx1 = 3 * UVW_perp_p1_u / _1div;
            ry1 = 2 * UVW_perp_p1_v / _1div;

            rx2 = 3 * UVW_perp_p2_u / _2div;
            ry2 = 2 * UVW_perp_p2_v / _2div;
        }

        /// <summary>
        /// Plots the wavelength labels around the chart's edges
        /// </summary>
        private void Plot_Wavelengths(ref Graphics g)
        {
            // Ticks use alpha 180 when enabled and 100 when disabled. The label brush halves the
            // red and green of ForeColor and keeps its blue.
            int alpha_level = (Enabled ? 180 : 100);

            Pen pOut = new Pen(Color.FromArgb(alpha_level, vForeColor.R, vForeColor.G, vForeColor.B), (float)1.0);
            Brush brushOut = new SolidBrush(Color.FromArgb(alpha_level, (int)(vForeColor.R * 0.5), (int)(vForeColor.G * 0.5), vForeColor.B));
            Font legendFont = new Font("Arial", 6, FontStyle.Regular);

            float x, y, xWLoffset;
            // Only table indices 80 to 240 get ticks, which is wavelengths 460 to 620, stepping by
            // wlStep.
            int k = 80;
            Boolean ShowLabel = true;

            // Offset from the chart
            const float tOffset = (float)0.33333334;

            // Axies calculation
            float bX = Graph_Width / (GraphData_Xend - GraphData_Xini);
            float bY = Graph_Height / (GraphData_Yend - GraphData_Yini);

            // Tick spacing shrinks with zoom: 5 indices at full view and round(5 * width / 0.8)
            // when zoomed, never below 1. Example: a window width of 0.2 gives round(1.25) = 1, so
            // every index gets a tick.
            int wlStep = Convert.ToInt32(Math.Round((float)(5 * ((GraphData_Xend - GraphData_Xini) / (float)0.8))));

            if (wlStep < 1) wlStep = 1;

            while (k <= 240)
            {
                // The tick's outer end lies 0.015 beyond the edge at the same angle from the
                // centre, (r + 0.015) · (cos a, sin a) shifted by the centre 0.33333334 and mapped
                // to pixels. Each tick therefore points straight outward from the centre.
                x = Graph_Xpos + System.Convert.ToSingle((((rDiag[k] + 0.015) * Math.Cos(aDiag[k])) + tOffset - GraphData_Xini) * bX);
                y = Graph_Ypos + Graph_Height - System.Convert.ToSingle(((rDiag[k] + 0.015) * Math.Sin(aDiag[k])) + tOffset - GraphData_Yini) * bY;

                // Just these points which can be seen
                if ((xDiag[k] > GraphData_Xini) && (xDiag[k] < GraphData_Xend) && (yDiag[k] > GraphData_Yini) && (yDiag[k] < GraphData_Yend))
                {
                    // A tick is drawn only when its edge point lies strictly inside the visible
                    // window.
                    g.DrawLine(pOut, Graph_Xpos + (xDiag[k] - GraphData_Xini) * bX, Graph_Ypos + Graph_Height - (yDiag[k] - GraphData_Yini) * bY, x, y);

                    // Labels alternate with the visible ticks, so at full view, with ticks every
                    // 5, labels appear every 10. Labels up to 520 sit left of the tick end, moved
                    // 3 pixels right if they would reach the y axis; longer wavelengths are drawn
                    // to the right of it.
                    if (ShowLabel)
                    {
                        if (wlDiag[k] <= 520)
                        {
                            xWLoffset = x - g.MeasureString(wlDiag[k].ToString(), vTextFont).Width + 4;

                            if (xWLoffset <= Graph_Xpos)
                            {
                                xWLoffset += 3;
                            }

                            g.DrawString(wlDiag[k].ToString(), legendFont, brushOut, Convert.ToSingle(xWLoffset), y - 5);
                        }
                        else
                        {
                            g.DrawString(wlDiag[k].ToString(), legendFont, brushOut, x, y - 10);
                        }
                    }

                    ShowLabel = !ShowLabel;
                }

                k += wlStep;
            }

            pOut.Dispose();
            brushOut.Dispose();
        }

        /// <summary>
        /// Draws markers' shadow
        /// </summary>
        private void Plot_MarkerShadows(ref Graphics g)
        {
            // Draws a light grey frame around each enabled marker's point in the OnPaint pass, on
            // top of the background. The point is mapped afresh from Markers_Pos, so shadows
            // follow the zoom. Markers that are disabled, or whose label is not found in Controls
            // by name, get no shadow.
            if (Markers_Count == 0)
            {
                return;
            }

            if (Controls.Count == 0)
            {
                return;
            }

            int i;
            Pen ShadPen = new Pen(Color.FromArgb(200, 200, 200));

            for (int k = 0; k < Markers_Count; k++)
            {
                for (i = 0; i < Controls.Count; i++)
                {
                    if (Markers[k].Name == Controls[i].Name)
                    {
                        if (Markers_Pos[k].Enabled == false)
                        {
                            break;
                        }

                        int x, y;
                        // The -2 offset matches the label placement, so the 5x5 frame drawn from x
                        // - 1, y - 1 lies just outside the 4x4 label on every side.
                        x = Convert.ToInt32((Graph_Xpos + (Markers_Pos[k].x - GraphData_Xini) * (Graph_Width / (GraphData_Xend - GraphData_Xini))) - 2);
                        y = Convert.ToInt32((Graph_Ypos + Graph_Height - ((Markers_Pos[k].y - GraphData_Yini) * (Graph_Height / (GraphData_Yend - GraphData_Yini)))) - 2);

                        g.DrawRectangle(ShadPen, x - 1, y - 1, 5, 5);

                        break;

                    }
                }
            }
            ShadPen.Dispose();
        }

        /// <summary>
        /// Adds a new marker at the current index
        /// </summary>
        private void AddNewMarker(float x, float y, Boolean Enabled, string Name, Color MarkerColor)
        {
            // Appends one marker at the end. It grows both arrays by one, creates a 4x4 Label
            // named "Marker" + index at the mapped pixel position minus 2 so the label is centred
            // on the point, hooks the marker mouse events and adds the label to Controls.
            // Exceptions are swallowed, and Markers_Count is incremented only at the end.
            try
            {
                Array.Resize(ref Markers, Markers_Count + 1);
                Array.Resize(ref Markers_Pos, Markers_Count + 1);

                Markers[Markers_Count] = new Label();
                Markers[Markers_Count].Name = "Marker" + Markers_Count.ToString();

                Markers[Markers_Count].Location = new Point(Convert.ToInt32(((Graph_Xpos + ((x - GraphData_Xini) * (Graph_Width / (GraphData_Xend - GraphData_Xini))) - 2))), Convert.ToInt32((Graph_Ypos + Graph_Height - ((y - GraphData_Yini) * (Graph_Height / (GraphData_Yend - GraphData_Yini))) - 2)));
                // A transparent marker gets a single-line border so it can still be seen; a
                // coloured one is drawn as a plain filled square.
                Markers[Markers_Count].BorderStyle = (MarkerColor == Color.Transparent ? BorderStyle.FixedSingle : BorderStyle.None);
                Markers[Markers_Count].BackColor = MarkerColor;
                Markers[Markers_Count].Text = "";
                Markers[Markers_Count].AutoSize = false;
                Markers[Markers_Count].Size = new Size(4, 4);
                Markers[Markers_Count].MouseDown += Marker_MouseDown;
                Markers[Markers_Count].MouseEnter += Marker_MouseEnter;
                Markers[Markers_Count].MouseLeave += Marker_MouseLeave;

                // A marker outside the current window starts hidden even when Enabled.
                // RepositionMarkers evaluates it again after the window changes.
                if (((x >= GraphData_Xini) && (x <= GraphData_Xend)) && ((y >= GraphData_Yini) && (y <= GraphData_Yend)))
                {
                    Markers[Markers_Count].Visible = Enabled;
                }
                else
                {
                    Markers[Markers_Count].Visible = false;
                }

                Controls.Add(Markers[Markers_Count]);

                Markers_Pos[Markers_Count].x = x;
                Markers_Pos[Markers_Count].y = y;
                Markers_Pos[Markers_Count].Enabled = Enabled;
                Markers_Pos[Markers_Count].Name = Name;

                Markers_Count++;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a new marker to the current CIE chart object (No Name)
        /// </summary>
        /// <param name="x">x co-ordinate</param>
        /// <param name="y">y co-ordinate</param>
        /// <param name="Enabled">Visible value</param>
        public void AddMarker(float x, float y, Boolean Enabled)
        {
            // Passing Markers_Count as the index makes the main overload append at the end.
            AddMarker(x, y, "", Enabled, Markers_Count);
        }

        /// <summary>
        /// Overload with a colour: no name, appended at the end.
        /// </summary>
        public void AddMarker(float x, float y, Boolean Enabled, Color MarkerColor)
        {
            AddMarker(x, y, "", Enabled, Markers_Count, MarkerColor);
        }

        /// <summary>
        /// Adds a new marker to the current CIE chart object
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        /// <param name="Name">marker's name</param>
        public void AddMarker(float x, float y, string Name, Boolean Enabled)
        {
            AddMarker(x, y, Name, Enabled, Markers_Count);
        }

        /// <summary>
        /// Adds a new marker to the current CIE chart object
        /// </summary>
        public void AddMarker(float x, float y, string Name, Boolean Enabled, Color MarkerColor)
        {
            AddMarker(x, y, Name, Enabled, Markers_Count, MarkerColor);
        }

        /// <summary>
        /// Adds a new marker to the current CIE chart object at the selected index with some coordinates
        /// </summary>
        public void AddMarker(float x, float y, string Name, Boolean Enabled, Int32 Index, Color MarkerColor)
        {
            // Points beyond the full chart range (x > 0.8 or y > 0.9) and negative indices are
            // ignored without notice.
            if (x > 0.8) return;
            if (y > 0.9) return;
            if (Index < 0) return;

            // With LimitCoordinates, a point off the coloured shape is pulled onto its edge by
            // GetCoorOnDiagram. The origin (0,0) is exempt and is kept as given.
            if (vLimitCoordinates)
            {
                if ((x != 0) || (y != 0))
                {
                    if (!IsCoorOnDiagram(x, y))
                    {
                        GetCoorOnDiagram(ref x, ref y);
                    }
                }
            }

            // Inserting in the middle appends first, then shifts entries Index..end up one place
            // and puts the new marker at Index. Example: with three markers and Index 1, the new
            // one is appended as 3, entries 2 and 1 move to 3 and 2, and the new one lands at 1.
            // Renaming afterwards keeps every label's name equal to its new index.
            if (Index < Markers_Count)
            {
                AddNewMarker(x, y, Enabled, Name, MarkerColor);
                Label NewMarker = Markers[Markers_Count - 1];
                sMarker NewMarker_Pos = Markers_Pos[Markers_Count - 1];

                for (int k = (Markers_Count - 1); k > Index; k--)
                {
                    Markers[k] = Markers[k - 1];
                    Markers_Pos[k] = Markers_Pos[k - 1];
                }
                Markers[Index] = NewMarker;
                Markers_Pos[Index] = NewMarker_Pos;

                // Label names follow the indices
                for (int k = 0; k < Markers_Count; k++)
                    Markers[k].Name = "Marker" + k.ToString();
            }
            else
            {
                // An index at or past the end appends, and Invalidate repaints so the new marker's
                // shadow appears.
                AddNewMarker(x, y, Enabled, Name, MarkerColor);
                Invalidate();
            }
        }

        /// <summary>
        /// Adds a new marker to the current CIE chart object at the selected index with some coordinates
        /// </summary>
        public void AddMarker(float x, float y, string Name, Boolean Enabled, Int32 Index)
        {
            AddMarker(x, y, Name, Enabled, Index, Color.Transparent);
        }

        /// <summary>
        /// Marker is clicked: Begins measuring distances
        /// </summary>
        private void Marker_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks on a marker label reach this handler instead of the control's own MouseDown,
            // so the finish-measurement logic is repeated here. A measurement started here begins
            // at the marker's centre rather than at the click point.
            if (Measure_Running) // Ends measuring
            {
                PointF PUL = CartesianPoint2CIEPoint(Measure_P1);
                PointF PDR = CartesianPoint2CIEPoint(Measure_P2);

                MessageBox.Show(this,
                    "P1: " + PUL.X.ToString("0.0000") + ", " + PUL.Y.ToString("0.0000") + Environment.NewLine +
                    "P2: " + PDR.X.ToString("0.0000") + ", " + PDR.Y.ToString("0.0000") + Environment.NewLine + Environment.NewLine +
                    "Disatances: " + Environment.NewLine + Measure_GetDistanceInfo(),
                    "Distance between points",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                Measure_Stop();
                Invalidate();
            }
            else if (fControlKey && !Measure_Running)
            {
                Label lbl = (Label)sender;

                Measure_Start(new Point(lbl.Left + lbl.Width / 2, lbl.Top + lbl.Height / 2));
            }
        }

        /// <summary>
        /// Marker: Mouse enter: Readouts the marker's x,y-coordinates and draws measure lines
        /// </summary>
        private void Marker_MouseEnter(object sender, EventArgs e)
        {
            // Shows this marker's stored coordinates and name. During a measurement, the end point
            // snaps to the marker's centre.
            Label l = (Label)sender;

            ShowCoordinatesBox(ref l);

            if (Measure_Running)
            {
                Measure_P2 = new Point(l.Left + l.Width / 2, l.Top + l.Height / 2);
                Invalidate();
            }
        }

        /// <summary>
        /// Marker: Mouse leave: Clears the marker's x,y-coordinates
        /// </summary>
        private void Marker_MouseLeave(object sender, EventArgs e)
        {
            // Clear
            HideCoordinatesBox();
        }

        /// <summary>
        /// Modifies the marker at the selected index with the new parameters.
        /// </summary>
        /// <param name="Index">marker's index</param>
        /// <param name="Name">New marker's name</param>
        /// <param name="x">New marker's x-coordinate</param>
        /// <param name="y">New marker's y-coordinate</param>
        public void EditMarker(Int32 Index, float x, float y, string Name)
        {
            // Keeps the current Enabled state. Reading Markers_Pos[Index] throws for an index
            // outside the array before the range checks in the main overload run.
            EditMarker(Index, x, y, Name, Markers_Pos[Index].Enabled);
        }

        /// <summary>
        /// Edits the marker's color at the desired index
        /// <param name="Index">marker's index</param>
        /// <param name="MarkerColor">marker's new color</param>
        /// </summary>
        public void EditMarkerColor(Int32 Index, Color MarkerColor)
        {
            // Changes only the label's colour. The border set at creation for transparent markers
            // stays as it was.
            Markers[Index].BackColor = MarkerColor;
        }

        /// <summary>
        /// Modifies the marker at the selected index with the new x,y-coordinates values.
        /// </summary>
        /// <param name="Index">marker's index</param>
        /// <param name="x">New marker's x-coordinate</param>
        /// <param name="y">New marker's y-coordinate</param>
        public void EditMarker(Int32 Index, float x, float y)
        {
            EditMarker(Index, x, y, Markers_Pos[Index].Name, Markers_Pos[Index].Enabled);
        }

        /// <summary>
        /// Modifies the marker at the selected index with the new parameters
        /// </summary>
        /// <param name="Index">marker's index</param>
        /// <param name="Enabled">New marker's Enabled value</param>
        public void EditMarker(Int32 Index, Boolean Enabled)
        {
            EditMarker(Index, Markers_Pos[Index].x, Markers_Pos[Index].y, Markers_Pos[Index].Name, Enabled);
        }

        /// <summary>
        /// Modifies the marker at the selected index with the new name
        /// </summary>
        /// <param name="Index">marker's index</param>
        /// <param name="Name">New marker's name</param>
        public void EditMarker(Int32 Index, string Name)
        {
            EditMarker(Index, Markers_Pos[Index].x, Markers_Pos[Index].y, Name, Markers_Pos[Index].Enabled);
        }

        /// <summary>
        /// Modifies the marker at the selected index with the new parameters.
        /// </summary>
        /// <param name="Index">marker's index</param>
        /// <param name="Name">New marker's name</param>
        /// <param name="x">New marker's x-coordinate</param>
        /// <param name="y">New marker's y-coordinate</param>
        /// <param name="Enabled">New marker's Enabled value</param>
        public void EditMarker(Int32 Index, float x, float y, string Name, Boolean Enabled)
        {
            // The same limits as AddMarker apply, plus the index must name an existing marker and
            // at least one child control must exist.
            if (x > 0.8) return;
            if (y > 0.9) return;
            if (Index < 0) return;
            if (Index >= Markers_Count) return;
            if (Controls.Count == 0) return;

            // Unlike AddMarker, this calls GetCoorOnDiagram without asking IsCoorOnDiagram first.
            // That method moves only points it finds outside the shape.
            if (vLimitCoordinates)
            {
                if ((x != 0) || (y != 0))
                {
                    GetCoorOnDiagram(ref x, ref y);
                }
            }

            Markers_Pos[Index].x = x;
            Markers_Pos[Index].y = y;
            Markers_Pos[Index].Enabled = Enabled;
            Markers_Pos[Index].Name = Name;

            if (((x >= GraphData_Xini) && (x <= GraphData_Xend)) && ((y >= GraphData_Yini) && (y <= GraphData_Yend)))
            {
                Markers[Index].Visible = Enabled;
            }
            else
            {
                Markers[Index].Visible = false;
            }

            // RepositionMarkers moves the label to the new point, and Invalidate redraws its
            // shadow.
            RepositionMarkers();
            Invalidate();
        }

        /// <summary>
        /// Moves the markers if the axis has been changed
        /// </summary>
        public void RepositionMarkers()
        {
            // Maps each marker's chart position to pixels for the current window and places its
            // label there, hiding labels that are disabled or outside the window. Labels are found
            // in Controls by name, so the Markers array and the label names must stay in step.
            if (Markers_Count == 0)
            {
                return;
            }

            if (Controls.Count == 0)
            {
                return;
            }

            int LabelCnt;

            for (int k = 0; k < Markers_Count; k++)
            {
                for (LabelCnt = 0; LabelCnt < Controls.Count; LabelCnt++)
                {
                    if (Markers[k].Name == Controls[LabelCnt].Name)
                    {
                        if (Markers_Pos[k].Enabled)
                        {
                            if (((Markers_Pos[k].x >= GraphData_Xini) && (Markers_Pos[k].x <= GraphData_Xend)) && ((Markers_Pos[k].y >= GraphData_Yini) && (Markers_Pos[k].y <= GraphData_Yend)))
                            {
                                int x = Convert.ToInt32((Graph_Xpos + (Markers_Pos[k].x - GraphData_Xini) * (Graph_Width / (GraphData_Xend - GraphData_Xini))) - 2);
                                int y = Convert.ToInt32((Graph_Ypos + Graph_Height - ((Markers_Pos[k].y - GraphData_Yini) * (Graph_Height / (GraphData_Yend - GraphData_Yini)))) - 2);

                                Controls[LabelCnt].Location = new Point(x, y);
                                Controls[LabelCnt].Visible = true;
                                break;

                            }

                            Controls[LabelCnt].Visible = false;
                            break;

                        }

                        Controls[LabelCnt].Visible = false;
                        break;

                    }
                }
            }
        }

        /// <summary>
        /// Deletes the marker at the selected index
        /// </summary>
        /// <param name="Index">marker index</param>
        public void DeleteMarker(Int32 Index)
        {
            DeleteMarker(Index, true);
        }

        /// <summary>
        /// Deletes the marker at the selected index
        /// </summary>
        /// <param name="Index">marker index</param>
        private void DeleteMarker(Int32 Index, Boolean Redraw)
        {
            if (Markers_Count == 0)
            {
                return;
            }

            if (Index >= Markers_Count)
            {
                return;
            }

            // The label is located in Controls by name, and the entries after Index then move down
            // one place. The loop index k still points at the matched control, so RemoveAt(k)
            // removes the right label even though Markers[Index] now holds the next marker.
            for (int k = 0; k < Controls.Count; k++)
            {
                if (Controls[k].Name == Markers[Index].Name)
                {
                    if (Markers_Count > 1)
                    {
                        if (Index != (Markers_Count - 1))
                        {
                            // Last marker = selected marker does not move
                            for (int i = Index; i < (Markers_Count - 1); i++)
                            {
                                Markers[i] = Markers[i + 1];
                                Markers_Pos[i] = Markers_Pos[i + 1];
                            }
                        }
                    }

                    Controls.RemoveAt(k);
                    // Array.Resize drops the last slot, which after the shift holds a duplicate of
                    // the entry before it.
                    Array.Resize(ref Markers, Markers_Count - 1);
                    Array.Resize(ref Markers_Pos, Markers_Count - 1);
                    Markers_Count--;

                    // Label names follow the indices
                    for (int i = 0; i < Markers_Count; i++)
                        Markers[i].Name = "Marker" + i.ToString();

                    // Redraw is false when ClearMarkers deletes in bulk, so it invalidates once at
                    // the end.
                    if (Redraw)
                    {
                        Invalidate();
                    }

                    RepositionMarkers();

                    return;
                }
            }
        }

        /// <summary>
        /// Clears all markers from the current diagram
        /// </summary>
        public void ClearMarkers()
        {
            if (Markers_Count == 0)
            {
                return;
            }

            // Deletes from the last index down, so no entries shift and each call finds its marker
            // at the end.
            for (int k = (Markers_Count - 1); k >= 0; k += -1)
            {
                DeleteMarker(k, false);
            }

            Invalidate();
        }

        /// <summary>
        /// Returns the maker's configuration at the selected index
        /// </summary>
        public sMarker GetMarker(int Index = 0)
        {
            sMarker GetMarker = new sMarker();

            // An index past the end returns an empty marker (0,0, no name, disabled) instead of
            // throwing.
            if (Index <= (Markers_Count - 1))
            {
                GetMarker = Markers_Pos[Index];
            }
            else
            {
                GetMarker.x = 0;
                GetMarker.y = 0;
                GetMarker.Name = "";
                GetMarker.Enabled = false;
            }

            return GetMarker;
        }

        /// <summary>
        /// Returns the marker's wavelength at the selected index
        /// </summary>
        public float GetMarkerWavelength(int Index = 0)
        {
            // Returns 0 for an index past the end. GetWavelength also returns 0 for points in the
            // angle gap of the closing segment.
            if (Index <= (Markers_Count - 1))
            {
                return GetWavelength(Markers_Pos[Index].x, Markers_Pos[Index].y);
            }

            return 0;
        }

        #endregion

        #region Ximatic functions

        /// <summary>
        /// Converts xy to RGB color
        /// </summary>
        private sRGB xyToRGB(double x, double y)
        {
            // With Y taken as 1, X = x/y and Z = (1-x-y)/y, and the matrix rows give red, green
            // and blue. Example: x = y = 1/3 gives X = Z = 1, so Red = 2.041369 - 0.5649464 -
            // 0.3446944 = 1.1317282, Green = 0.9483008 and Blue = 0.9104673. NormalizeRGB turns
            // these into 255, 213 and 205. A y of 0 would divide by zero.
            double _xyDivy = x / y;
            double _1minXminYdivY = (1 - x - y) / y;

            sRGB pRGB;
            pRGB.Red = Convert.ToSingle(m11 * _xyDivy + m12 + m13 * _1minXminYdivY);
            pRGB.Green = Convert.ToSingle(m21 * _xyDivy + m22 + m23 * _1minXminYdivY);
            pRGB.Blue = Convert.ToSingle(m31 * _xyDivy + m32 + m33 * _1minXminYdivY);

            return pRGB;
        }

        /// <summary>
        /// Normalizes the color into the 255 range
        /// </summary>
        private void NormalizeRGB(ref float Red, ref float Green, ref float Blue)
        {
            // Divides every channel by max/255 and floors the result, so the largest channel
            // becomes 255 and the others keep their ratios. Example: 0.5, 0.25 and 0.125 give 255,
            // 127 and 63. The largest channel must be positive; CalculateDiagram clips negatives
            // to 0 first.
            float Factor = Math.Max(Math.Max(Red, Green), Blue) / (float)255.0;

            Red = Convert.ToSingle(Math.Floor(Red / Factor));
            Green = Convert.ToSingle(Math.Floor(Green / Factor));
            Blue = Convert.ToSingle(Math.Floor(Blue / Factor));
        }

        /// <summary>
        /// returns true when we are on the diagram and false when we are not
        /// </summary>
        private Boolean IsCoorOnDiagram(float X, float Y)
        {
            // Tests a point against the coloured shape in polar form around the centre
            // (0.33333334, 0.33333334). Fi is the angle, rounded to 5 decimals like the aDiag
            // entries, and Ri is the distance.
            float Ri;
            float Fi;

            float Xw = (float)0.33333334;

            Fi = Convert.ToSingle(Math.Round(Math.Atan((Y - Xw) / (X - Xw)), 5));

            Ri = Convert.ToSingle(Math.Sqrt(Math.Pow(X - Xw, 2) + Math.Pow(Y - Xw, 2)));

            // Math.Atan returns only -π/2..π/2, so points left of the centre get π added. This
            // gives angles that match the table's range from 4.26091 down to -0.16789.
            if (X < Xw)
            {
                Fi += Convert.ToSingle(Math.PI);
            }

            // Angles above the first table angle or below the last fall in the gap closed by the
            // straight bottom segment. There, a point at or below y 0.26531 is inside only if it
            // is on or above the line through the first edge point with slope dSlope; any higher
            // point is taken as inside.
            if ((Fi >= aDiag[0]) || (Fi <= aDiag[aDiag.Length - 1]))
            {
                if (Y <= 0.26531)
                {
                    float MyLine;
                    MyLine = dSlope * (X - xDiag[0]) + yDiag[0];

                    if (Y < MyLine)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            // Otherwise the loop finds the table interval holding Fi and interpolates the edge
            // radius linearly in angle. Example: (0.5, 0.5) has Fi = 0.7854 and Ri ≈ 0.2357. It
            // lies between aDiag[198] = 0.78761 and aDiag[199] = 0.74741, so maxLen = 0.23502 +
            // (-0.00221 / -0.0402) * 0.00018 ≈ 0.23503 and the point is outside.
            for (int k = 0; k < aDiag.Length; k++)
            {
                if (Fi == aDiag[k])
                {
                    if (Ri > rDiag[k])
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else if ((Fi < aDiag[k]) && (Fi > aDiag[k + 1]))
                {
                    float maxLen = (Fi - aDiag[k]) / aDiagDiff[k] * rDiagDiff[k] + rDiag[k];

                    if (Ri > maxLen)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            // Reached only when no interval matched; that case counts as outside.
            return false;
        }

        /// <summary>
        /// Returns the marker's wavelength
        /// </summary>        
        private float GetWavelength(float X, float Y)
        {
            // Finds the dominant wavelength from the angle alone: the point's angle around the
            // centre is located in aDiag, and wlDiag is interpolated linearly and rounded to 0.1.
            // The distance from the centre plays no part, and angles in the bottom gap return 0.
            // Example: (0.5, 0.5) gives 578 + (-0.00221 / -0.0402) ≈ 578.05, returned as 578.1.
            float Fi;

            float Xw = (float)0.33333334;
            Fi = Convert.ToSingle(Math.Round(Math.Atan((Y - Xw) / (X - Xw)), 5));

            if (X < Xw)
            {
                Fi += Convert.ToSingle(Math.PI);
            }

            if ((Fi >= aDiag[0]) || (Fi <= aDiag[aDiag.Length - 1]))
            {
                return 0;
            }

            for (int k = 0; k < aDiag.Length; k++)
            {
                if (Fi == aDiag[k])
                {
                    return wlDiag[k];
                }
                else if ((Fi < aDiag[k]) && (Fi > aDiag[k + 1]))
                {
                    return Convert.ToSingle(Math.Round((double)((Fi - aDiag[k]) / aDiagDiff[k] * (wlDiag[k + 1] - wlDiag[k]) + wlDiag[k]), 1));
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the marker's spectral purity
        /// </summary>
        public float GetPurity(float X, float Y)
        {
            // Divides the point's distance from the centre by the distance from the centre to
            // where the ray through the point crosses edge segment k..k+1. The result is near 0
            // close to the centre and 1 on the edge. A point exactly on a table angle returns 1
            // without measuring, and angles in the bottom gap return 0.
            float Fi;
            float Xw = (float)0.33333334;
            Fi = Convert.ToSingle(Math.Round(Math.Atan((Y - Xw) / (X - Xw)), 5));

            if (X < Xw)
            {
                Fi += Convert.ToSingle(Math.PI);
            }

            if ((Fi >= aDiag[0]) || (Fi <= aDiag[aDiag.Length - 1]))
            {
                return 0;
            }

            for (int k = 0; k < aDiag.Length; k++)
            {
                if (Fi == aDiag[k])
                {
                    return 1;
                }
                else if ((Fi < aDiag[k]) && (Fi > aDiag[k + 1]))
                {
                    sXY MyXY = StrightLinesCrossPoint(Xw, Xw, X, Y, xDiag[k], yDiag[k], xDiag[k + 1], yDiag[k + 1]);
                    float MaxLen = Convert.ToSingle(Math.Sqrt(Math.Pow(Xw - MyXY.x, 2) + Math.Pow(Xw - MyXY.y, 2)));

                    return Convert.ToSingle(Math.Sqrt(Math.Pow(Xw - X, 2) + Math.Pow(Xw - Y, 2))) / MaxLen;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the crossed point of the P1 (x1, y1) and P2 (x2, y2) lines
        /// </summary>
        private sXY StrightLinesCrossPoint(float x1, float y1, float x2, float y2, float x1p, float y1p, float x2p, float y2p)
        {
            // Intersects the two infinite lines through (x1,y1)-(x2,y2) and (x1p,y1p)-(x2p,y2p) in
            // slope form. Setting k(x - x1) + y1 equal to kp(x - x1p) + y1p gives x = (y1 - k*x1 +
            // kp*x1p - y1p) / (kp - k). Both lines need distinct x values at their two points and
            // different slopes for a finite result. Example: lines through (0,0)-(1,1) and
            // (0,1)-(1,0) give k = 1, kp = -1 and the crossing (0.5, 0.5).
            float k, kp;

            k = (y2 - y1) / (x2 - x1);
            kp = (y2p - y1p) / (x2p - x1p);

            sXY sReturn_CIEpnt = new sXY();

            sReturn_CIEpnt.x = (y1 - k * x1 + kp * x1p - y1p) / (kp - k);
            sReturn_CIEpnt.y = k * (sReturn_CIEpnt.x - x1) + y1;

            return sReturn_CIEpnt;
        }

        /// <summary>
        /// Moves the point to the cese of the chart when it's outside the NTSC drawing
        /// </summary>
        private void GetCoorOnDiagram(ref float X, ref float Y)
        {
            // Moves a point that is off the shape onto its edge along the ray from the centre,
            // using the same angle search as IsCoorOnDiagram; points already inside are left
            // alone. Results taken from a line intersection are rounded to 4 decimals.
            float Ri;
            float Fi;

            float Xw = (float)0.33333334;

            Fi = Convert.ToSingle(Math.Round(Math.Atan((Y - Xw) / (X - Xw)), 5));

            Ri = Convert.ToSingle(Math.Sqrt(Math.Pow(X - Xw, 2) + Math.Pow(Y - Xw, 2)));

            if (X < Xw)
            {
                Fi += Convert.ToSingle(Math.PI);
            }

            // In the bottom gap, a point below the closing segment moves to where the ray from the
            // centre meets the segment from the first edge point to the last. Other points in the
            // gap stay where they are.
            if ((Fi >= aDiag[0]) || (Fi <= aDiag[aDiag.Length - 1]))
            {
                if (Y <= 0.26531)
                {
                    float MyLine;
                    MyLine = dSlope * (X - xDiag[0]) + yDiag[0];

                    if (Y < MyLine)
                    {
                        sXY TmpXY = StrightLinesCrossPoint(xDiag[0], yDiag[0], xDiag[xDiag.Length - 1], yDiag[yDiag.Length - 1], Xw, Xw, X, Y);
                        X = Convert.ToSingle(Math.Round(TmpXY.x, 4));
                        Y = Convert.ToSingle(Math.Round(TmpXY.y, 4));
                    }
                }

                return;
            }

            for (int k = 0; k < aDiag.Length; k++)
            {
                // On an exact table angle, a point beyond the edge snaps to that edge point.
                if (Fi == aDiag[k])
                {
                    if (Ri > rDiag[k])
                    {
                        X = xDiag[k];
                        Y = yDiag[k];
                    }

                    return;
                }
                else if ((Fi < aDiag[k]) && (Fi > aDiag[k + 1]))
                {
                    // Between two table angles the interpolated radius decides, and a point beyond
                    // it moves to where the ray crosses edge segment k..k+1.
                    float MaxLen = (Fi - aDiag[k]) / aDiagDiff[k] * rDiagDiff[k] + rDiag[k];

                    if (Ri > MaxLen)
                    {
                        sXY TmpXY = StrightLinesCrossPoint(xDiag[k], yDiag[k], xDiag[k + 1], yDiag[k + 1], Xw, Xw, X, Y);
                        X = Convert.ToSingle(Math.Round(TmpXY.x, 4));
                        Y = Convert.ToSingle(Math.Round(TmpXY.y, 4));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the graph's x-axis minimum value
        /// </summary>
        private float GetXStart(float Y)
        {
            // Gives the x at which CalculateDiagram starts scanning a row. It finds the edge
            // segment whose y range contains Y and builds a value from that segment's step
            // entries, clamped at 0; an exact table y returns that entry's x, and no match returns
            // 0. CalculateDiagram raises the start to the window's left edge and lets
            // IsCoorOnDiagram judge each pixel.
            for (int k = 0; k < yDiag.Length; k++)
            {
                if (Y == yDiag[k])
                {
                    return xDiag[k];
                }
                else if (k < (yDiag.Length - 1))
                {
                    if ((Y >= yDiag[k]) && (Y <= yDiag[k + 1]))
                    {
                        float ret_val = (Y - yDiag[k]) * xDiagDiff[k] / yDiagDiff[k] + xDiagDiff[k];

                        if (ret_val < 0)
                        {
                            ret_val = 0;
                        }

                        return ret_val;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the color variation (as a percentage) from the starting color
        /// </summary>
        private Color GetColorVariation(Color pColor, float percentage)
        {
            // Scales each channel by 1 + percentage/100, clamps it to 0..255 and truncates it.
            // Example: +5% on a channel of 250 gives 262.5, clamped to 255, while a channel of 0
            // stays 0 for any percentage.
            sRGB ret_val = new sRGB();
            float Factor = (float)1.0 + percentage / 100;

            ret_val.Red = pColor.R * Factor;

            if (ret_val.Red > 255)
            {
                ret_val.Red = 255;
            }

            if (ret_val.Red < 0)
            {
                ret_val.Red = 0;
            }

            ret_val.Green = pColor.G * Factor;

            if (ret_val.Green > 255)
            {
                ret_val.Green = 255;
            }

            if (ret_val.Green < 0)
            {
                ret_val.Green = 0;
            }

            ret_val.Blue = pColor.B * Factor;

            if (ret_val.Blue > 255)
            {
                ret_val.Blue = 255;
            }

            if (ret_val.Blue < 0)
            {
                ret_val.Blue = 0;
            }

            return Color.FromArgb((int)ret_val.Red, (int)ret_val.Green, (int)ret_val.Blue);
        }

        /// <summary>
        /// Transforms CIEpoint2CartesianPoint
        /// </summary>
        private sXY GetXY(float X, float Y)
        {
            sXY MyPoint;
            // Converts a pixel position to chart coordinates rounded to 4 decimals. If either
            // value is negative or above the full range (0.8 for x, 0.9 for y), both come back as
            // -1. Example: Graph_Xpos 23, Graph_Width 467 and the full view map pixel x 256.5 to
            // 233.5 * 0.8 / 467 = 0.4.
            float TmpPoint = Convert.ToSingle(Math.Round(GraphData_Xini + ((X - Graph_Xpos) * (GraphData_Xend - GraphData_Xini) / (Graph_Width)), 4));

            if (TmpPoint > 0.8)
            {
                TmpPoint = -1;
            }

            float TmpPoint2 = Convert.ToSingle(Math.Round(GraphData_Yini + ((Graph_Height - Y + Graph_Ypos) * (GraphData_Yend - GraphData_Yini) / (Graph_Height)), 4));

            if (TmpPoint2 > 0.9)
            {
                TmpPoint2 = -1;
            }

            if ((TmpPoint < 0) || (TmpPoint2 < 0))
            {
                MyPoint.x = -1;
                MyPoint.y = -1;
            }
            else
            {
                MyPoint.x = TmpPoint;
                MyPoint.y = TmpPoint2;
            }

            return MyPoint;
        }

        /// <summary>
        /// Saves the CIE chart in file
        /// </summary>
        /// <param name="PicturePath">Path and file name of the CIE chart</param>
        /// <example>This example saves the CIE chart in C:\Images\CIEchart.jpg
        /// <code>CIEchartCtrl1.SavePictureAs(@"C:\Images\CIEchart.jpg");</code>
        /// </example>
        /// <remarks>
        /// BMP, PNG and JPEG image formats are accepted.
        /// </remarks>
        public void SavePictureAs(string PicturePath)
        {
            // Renders the control through DrawToBitmap into a new bitmap cleared to BackColor.
            // DrawToBitmap paints the control's background image and its child labels. The format
            // follows the extension: "png" gives PNG, "jpg" or "jpeg" gives JPEG, and anything
            // else, including no extension, gives BMP.
            Bitmap MyBitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);

            // A bitmap that reports zero resolution gets 96 dpi, so the saved file carries a
            // usable resolution.
            if ((MyBitmap.HorizontalResolution == 0) || (MyBitmap.VerticalResolution == 0))
            {
                MyBitmap.SetResolution(96, 96);
            }

            using (Graphics g = Graphics.FromImage(MyBitmap))
            {
                g.Clear(vBackColor);
            }

            // Draw current control (and backgroud image) on MyBitmap
            DrawToBitmap(MyBitmap, new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height));

            string FileExt = Path.GetExtension(PicturePath).ToLower();
            ImageFormat MyFormat;

            if (FileExt.Contains("png"))
            {
                MyFormat = ImageFormat.Png;
            }
            else if (FileExt.Contains("jpg") | FileExt.Contains("jpeg"))
            {
                MyFormat = ImageFormat.Jpeg;
            }
            else
            {
                MyFormat = ImageFormat.Bmp;
            }

            MyBitmap.Save(PicturePath, MyFormat);

            MyBitmap.Dispose();
        }

        /// <summary>
        /// Returns de current CIE chart graph in a Bitmap object
        /// </summary>
        /// <returns>A bitmap representing the CIE chart graph</returns>
        public Bitmap GetBitmap()
        {
            // Save the Control image as a Bitmap
            Bitmap MyBitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);

            // Draw current control (and backgroud image) on MyBitmap
            DrawToBitmap(MyBitmap, new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height));

            // The caller receives a new bitmap and is responsible for disposing it.
            return MyBitmap;
        }

        /// <summary>
        /// Shows the coordinates box label
        /// </summary>
        private void ShowCoordinatesBox(ref Label l)
        {
            int index;

            // Recovers the marker index from the label name by dropping the 6-character prefix
            // "Marker". This relies on labels being renamed after every insert and delete, and
            // names that do not parse are ignored.
            if (int.TryParse(l.Name.Substring(6), out index))
            {
                sMarker m = GetMarker(index);

                // The third line, with the name in brackets, appears only for named markers. The
                // border marks the readout as belonging to a marker rather than to the cursor.
                if (m.Name.Length > 0)
                {
                    lblCoords.Text = "x: " + m.x + Environment.NewLine + "y: " + m.y + Environment.NewLine + "[" + m.Name + "]";
                }
                else
                {
                    lblCoords.Text = "x: " + m.x + Environment.NewLine + "y: " + m.y;
                }

                lblCoords.Visible = true;
                lblCoords.BorderStyle = BorderStyle.FixedSingle;
            }
        }

        /// <summary>
        /// Hides the coordinates box label
        /// </summary>
        public void HideCoordinatesBox()
        {
            // Resets the border, so a later cursor readout made visible by MouseMove appears
            // without a frame.
            lblCoords.BorderStyle = BorderStyle.None;

            lblCoords.Visible = false;
        }

        #endregion

        #region Mathematical Functions

        /// <summary>
        /// Counts the number of decimals of a non-integer number
        /// </summary>
        private int CountDecimals(double number)
        {
            // Returns how many decimals a step needs; callers cap it at 3 for label rounding. It
            // first skips floor(log10(1/fraction)) leading zeros, then multiplies by 10 until the
            // fractional part rounds to 0 at 6 decimals. Example: 0.025 gives log10(40) = 1.6, one
            // skip to 0.25, then 2.5 and 5.0, so 3. The float 0.1f skips none, but 1.0000000149
            // then rounds to a whole number, giving 1.
            int ret_val = 0;
            double decNumber = number - Math.Floor(number);

            ret_val = (int)Math.Floor(Math.Log10(1 / decNumber));

            if (ret_val >= 1)
            {
                decNumber *= Math.Pow(10, ret_val);
            }
            else
            {
                ret_val = 0;
            }

            while (Math.Round(decNumber - Math.Floor(decNumber), 6) > 0)
            {
                decNumber *= 10;
                ret_val++;
            }

            return ret_val;
        }

        #endregion

        #region Vectors functions

        /// <summary>
        /// Adds a new vector to the chart's vectors list
        /// </summary>
        /// <param name="Name">Vector's name</param>
        /// <param name="xCoords">x-coordinates array</param>
        /// <param name="yCoords">y-coordinates array</param>
        /// <param name="n">Vectors array length</param>
        /// <param name="Enabled">The vector is enabled for plotting?</param>
        public void AddVector(string Name, float[] xCoords, float[] yCoords, Int32 n, Boolean Enabled)
        {
            // Copies the first n points of the two arrays into a new item and appends it, so both
            // arrays need at least n entries. Nothing is repainted here; the vector appears on the
            // next RepaintGraph while ShowVectors is on.
            sVectorItem NewVector = new sVectorItem();

            NewVector.Coordinates = new sXY[n];
            NewVector.Name = Name;

            for (int i = 0; i < n; i++)
            {
                NewVector.Coordinates[i].x = xCoords[i];
                NewVector.Coordinates[i].y = yCoords[i];
            }

            NewVector.Enabled = Enabled;

            Vectors.Add(NewVector);
        }

        /// <summary>
        /// Returns a vector defined by its index
        /// </summary>
        /// <param name="Index">Vector's index</param>
        public sXY[] GetVector(int Index)
        {
            // An invalid index yields an empty array. A valid one returns the stored array itself,
            // so changes made by the caller alter the plotted vector.
            if (Index < 0 || Index >= Vectors.Count)
                return new sXY[0];
            else
                return Vectors[Index].Coordinates;
        }

        /// <summary>
        /// Clears all vectors from the chart
        /// </summary>
        public void ClearVectors()
        {
            Vectors.Clear();
            RepaintGraph();
        }

        /// <summary>
        /// Enables/disables a vector defined by its index
        /// </summary>
        /// <param name="Index">Vector's index</param>
        /// <param name="Enabled">Set to true to enable it</param>
        public void EnableVector(int Index, Boolean Enabled)
        {
            if (Index < 0 || Index >= Vectors.Count()) return;

            // sVectorItem is a struct, so the list indexer returns a copy; the copy is changed and
            // stored back.
            sVectorItem MyVector = Vectors[Index];

            MyVector.Enabled = Enabled;
            Vectors[Index] = MyVector;
            RepaintGraph();
        }

        /// <summary>
        /// Removes a vector defined by its index
        /// </summary>
        /// <param name="Index">Vector's index</param>
        public void RemoveVector(int Index)
        {
            if (Index < 0 || Index >= Vectors.Count()) return;

            Vectors.RemoveAt(Index);
            RepaintGraph();
        }

        /// <summary>
        /// Checks whether the segment P1-P2 crosses the segment P3-P4
        /// </summary>
        private Boolean CheckSegmentsIntersect(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            // Solves P1 + s·(P2 - P1) = P3 + t·(P4 - P3); the segments cross when both s and t lie
            // in 0..1. t comes from eliminating s through the x equation, with a separate formula
            // for a vertical first segment, and s from the cross-product form. Parallel segments
            // give a zero denominator, and the resulting infinity or NaN fails the range test.
            // Example: (0,0)-(2,2) against (0,2)-(2,0) gives s = t = 0.5.
            float dx12 = x2 - x1;
            float dx34 = x4 - x3;
            float dx13 = x3 - x1;
            float dy12 = y2 - y1;
            float dy34 = y4 - y3;
            float dy13 = y3 - y1;

            // Parameter along the second segment
            float t;

            if (dx12 != 0)
            {
                t = (dy13 - dx13 * dy12 / dx12) / (dx34 * dy12 / dx12 - dy34);
            }
            else
            {
                t = -dx13 / dx34;
            }

            // Parameter along the first segment
            float s = (dy13 * dx34 - dy34 * dx13) / (dy12 * dx34 - dy34 * dx12);

            if ((s >= 0) && (s <= 1) && (t >= 0) && (t <= 1))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the vector name at the selected point x, y.
        /// </summary>
        public string GetVectorAreaFromCoordinate(float x, float y)
        {
            // Returns the name of the first vector whose outline, including its closing edge, is
            // crossed exactly once by the segment from (0,0) to (x,y). For an outline that does
            // not enclose the origin, one crossing means the point lies inside it. Disabled
            // vectors are tested too, and an empty string means no vector matched.
            for (int i = 0; i < Vectors.Count(); i++)
            {
                int n_intersections = 0;
                int j = 0;
                int m = Vectors[i].Coordinates.Length;

                for (j = 0; j < m - 1; j++)
                {
                    if (CheckSegmentsIntersect(Vectors[i].Coordinates[j].x, Vectors[i].Coordinates[j].y, Vectors[i].Coordinates[j + 1].x, Vectors[i].Coordinates[j + 1].y, 0, 0, x, y))
                    {
                        n_intersections += 1;
                    }
                }

                // After the loop j is the last index, so this tests the closing edge back to point
                // 0 unless the outline is already closed.
                if ((Vectors[i].Coordinates[j].x != Vectors[i].Coordinates[0].x) || (Vectors[i].Coordinates[j].y != Vectors[i].Coordinates[0].y))
                {
                    if (CheckSegmentsIntersect(Vectors[i].Coordinates[j].x, Vectors[i].Coordinates[j].y, Vectors[i].Coordinates[0].x, Vectors[i].Coordinates[0].y, 0, 0, x, y))
                    {
                        n_intersections += 1;
                    }
                }

                if (n_intersections == 1)
                {
                    return Vectors[i].Name;
                }
            }

            return "";
        }

        #endregion

        #region Color Gamut Functions

        public void SetGamut(float x1, float y1, float x2, float y2, float x3, float y3)
        {
            // Any coordinate outside 0..0.9 rejects the whole call with no change. The limit for x
            // here is 0.9, although the chart's x range ends at 0.8.
            if (x1 < 0 || x1 > 0.9) return;
            if (y1 < 0 || y1 > 0.9) return;
            if (x2 < 0 || x2 > 0.9) return;
            if (y2 < 0 || y2 > 0.9) return;
            if (x3 < 0 || x3 > 0.9) return;
            if (y3 < 0 || y3 > 0.9) return;

            Gamut_Coordinates[0].x = x1;
            Gamut_Coordinates[0].y = y1;

            Gamut_Coordinates[1].x = x2;
            Gamut_Coordinates[1].y = y2;

            Gamut_Coordinates[2].x = x3;
            Gamut_Coordinates[2].y = y3;

            // Setting a gamut also enables it, and the repaint draws the triangle.
            vGamutEnabled = true;
            RepaintGraph();
        }

        #endregion

        #region Background Functions

        /// <summary>
        /// Copies the ImgSource bitmap to ImgDest with an alpha transparency of Opacity
        /// </summary>
        private void CopyAlpha(ref Bitmap ImgDest, ref Bitmap ImgSource, Int32 Opacity)
        {
            // Writes each source pixel's colour into the destination at the same position with the
            // given alpha, which Color.FromArgb requires to be within 0..255. The destination must
            // be at least as large as the source. A null destination is replaced through the ref
            // parameter by a new bitmap of the source's size.
            if (ImgDest == null)
            {
                ImgDest = new Bitmap(ImgSource.Width, ImgSource.Height);
            }

            Color cOrg;
            clsLockBitmap ImgD = new clsLockBitmap(ImgDest);
            clsLockBitmap ImgS = new clsLockBitmap(ImgSource);

            ImgD.LockBits();
            ImgS.LockBits();

            for (int x = 0; x < ImgS.Width; x++)
            {
                for (int y = 0; y < ImgS.Height; y++)
                {
                    cOrg = ImgS.GetPixel(x, y);
                    ImgD.SetPixel(x, y, Color.FromArgb(Opacity, cOrg.R, cOrg.G, cOrg.B));
                }
            }

            ImgD.UnlockBits();
            ImgS.UnlockBits();
        }

        #endregion

        #region Measure

        /// <summary>
        /// Starts measuring mode
        /// </summary>
        private void Measure_Start(Point StartLocation)
        {
            // P2 starts empty, so nothing is drawn until the mouse moves. The arrow cursor marks
            // measuring mode, and Measure_Stop restores the cross cursor set in
            // InitializeComponent.
            Measure_Running = true;
            Measure_P1 = StartLocation;
            Measure_P2 = Point.Empty;
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Stops measuring mode
        /// </summary>
        private void Measure_Stop()
        {
            Measure_Running = false;
            Measure_P1 = Point.Empty;
            Measure_P2 = Point.Empty;
            Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Returns distance info in a string
        /// </summary>
        private string Measure_GetDistanceInfo()
        {
            // Pixel differences are scaled to chart units per axis using the current window, and
            // dy is negated because screen y grows downward. d is the straight-line length of the
            // two scaled parts. Example: full view with Graph_Width 467, 117 pixels to the right
            // is 117 * 0.8 / 467 ≈ 0.2004.
            Point pUL = Measure_P1;
            Point pDR = Measure_P2;

            double dist = Math.Sqrt(Math.Pow((pDR.X - pUL.X) * (GraphData_Xend - GraphData_Xini) / Graph_Width, 2) + Math.Pow((pDR.Y - pUL.Y) * (GraphData_Yend - GraphData_Yini) / Graph_Height, 2));
            return "d=" + dist.ToString("0.0000") + Environment.NewLine +
                "dx=" + ((pDR.X - pUL.X) * (GraphData_Xend - GraphData_Xini) / Graph_Width).ToString("0.0000") + Environment.NewLine +
                "dy=" + ((-1) * (pDR.Y - pUL.Y) * (GraphData_Yend - GraphData_Yini) / Graph_Height).ToString("0.0000");
        }

        /// <summary>
        /// Converts a Cartesian point to a CIE x-y point
        /// </summary>
        /// <param name="p">The point that will be converted</param>
        private PointF CartesianPoint2CIEPoint(Point p)
        {
            // Same mapping as GetXY, but unrounded and without the -1 range value, so points in
            // the margins give values outside the window.
            return new PointF(
                GraphData_Xini + (p.X - Graph_Xpos) * (GraphData_Xend - GraphData_Xini) / Graph_Width,
                GraphData_Yini + (Graph_Height + Graph_Ypos - p.Y) * (GraphData_Yend - GraphData_Yini) / Graph_Height);
        }

        #endregion

        #region Zooming

        public void ZoomOut()
        {
            // Restores the full view at scale 1 and rebuilds the base layer.
            Zoom_ScaleFactor = 1;
            GraphData_Xini = 0;
            GraphData_Xend = (float)0.8;
            GraphData_Yini = (float)0;
            GraphData_Yend = (float)0.9;

            flagRedrawbmpDiagram = true;
            RepaintGraph();
        }

        public Boolean IsZoomed()
        {
            // Scale 1 is the full view; every zoom path leaves the factor below 1.
            return (Zoom_ScaleFactor < 1);
        }

        public Boolean SetZoom(RectangleF ZoomRectangle)
        {
            float x1, y1, x2, y2;

            // Accepts a rectangle in chart units whose width or height may be negative, and orders
            // its corners. It returns false and leaves the view unchanged if any edge lies outside
            // 0..0.8 or 0..0.9, or if the rectangle is empty in either direction.
            if (ZoomRectangle.Width > 0)
            {
                x1 = ZoomRectangle.X;
                x2 = ZoomRectangle.X + ZoomRectangle.Width;
            }
            else
            {
                x1 = ZoomRectangle.X + ZoomRectangle.Width;
                x2 = ZoomRectangle.X;
            }

            if (ZoomRectangle.Height > 0)
            {
                y1 = ZoomRectangle.Y;
                y2 = ZoomRectangle.Y + ZoomRectangle.Height;
            }
            else
            {
                y1 = ZoomRectangle.Y + ZoomRectangle.Height;
                y2 = ZoomRectangle.Y;
            }

            if (x1 < 0 || x2 < 0 || x1 > 0.8 || x2 > 0.8 || x2 == x1 || y1 < 0 || y2 < 0 || y1 > 0.9 || y2 > 0.9 || y1 == y2)
            {
                return false;
            }

            // Square zoom
            if (Math.Abs(x2 - x1) < Math.Abs(y2 - y1))
            {
                // The shorter side in chart units is stretched to match the longer one at the 8:9
                // ratio. Example: x 0.1..0.3 and y 0.1..0.5 give 0.2 < 0.4, so x2 becomes 0.1 +
                // 0.4 / 0.9 * 0.8 ≈ 0.4556.
                if (x2 < x1)
                {
                    x2 = x1 - Math.Abs(Convert.ToSingle(y2 - y1)) / (float)0.9 * (float)0.8;
                }
                else
                {
                    x2 = x1 + Math.Abs(Convert.ToSingle(y2 - y1)) / (float)0.9 * (float)0.8;
                }
            }
            else
            {
                if (y2 < y1)
                {
                    y2 = y1 - Math.Abs(Convert.ToSingle(x2 - x1)) / (float)0.8 * (float)0.9;
                }
                else
                {
                    y2 = y1 + Math.Abs(Convert.ToSingle(x2 - x1)) / (float)0.8 * (float)0.9;
                }
            }

            GraphData_Xini = x1;
            GraphData_Xend = x2;
            GraphData_Yini = y1;
            GraphData_Yend = y2;
            // The scale factor comes from the final width, as in the drag zoom.
            Zoom_ScaleFactor = (float)(GraphData_Xend - GraphData_Xini) / (float)(0.8);


            flagRedrawbmpDiagram = true;
            RepaintGraph();

            return true;
        }

        #endregion

        #region Control's properties values

        /// <summary>
        /// Sets or returns the control's back color
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return vBackColor;
            }
            set
            {
                // The background colour is used for the base layer's clear colour and the
                // watermark shade, and also for the margin wipe, so changing it forces a full
                // rebuild.
                vBackColor = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Sets or returns the control's text color
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return vForeColor;
            }
            set
            {
                // Triggers a full rebuild, like the other colour setters; the axis, edge and label
                // colours are all taken from this value.
                vForeColor = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Sets or returns the control's grid color
        /// </summary>
        public Color GridColor
        {
            get
            {
                return vGridColor;
            }
            set
            {
                // Grid lines live in the base layer, hence the rebuild.
                vGridColor = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Sets or returns the control's Planckian Locus color
        /// </summary>
        public Color PlanckianLocusColor
        {
            get
            {
                return vPlanckianLocusColor;
            }
            set
            {
                vPlanckianLocusColor = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Sets or returns the control's text font
        /// </summary>
        public Font TextFont
        {
            get
            {
                return vTextFont;
            }
            set
            {
                // Label sizes set the plot margins, so a new font needs a full rebuild. The
                // previous font is not disposed here, and Dispose disposes whatever font is
                // current at that time.
                vTextFont = value;
                flagRedrawbmpDiagram = true;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Determines whether if the control's background shows wavelength labels or not.
        /// </summary>
        public Boolean ShowWavelengths
        {
            get
            {
                return vShowWavelengths;
            }
            set
            {
                // Wavelength ticks are an overlay layer, so recomposing is enough and the base
                // bitmap is kept.
                vShowWavelengths = value;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Determines whether if the control's background shows the chart's edges or not.
        /// </summary>
        public Boolean ShowEdges
        {
            get
            {
                return vShowEdges;
            }
            set
            {
                vShowEdges = value;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Determines whether if the control's background shows the Planckian Locus or not.
        /// </summary>
        public Boolean ShowPlanckianLocus
        {
            get
            {
                return vShowPlanckianLocus;
            }
            set
            {
                vShowPlanckianLocus = value;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Determines whether if the control's background shows the CartesianVectors or not.
        /// </summary>
        public Boolean ShowVectors
        {
            get
            {
                return vShowVectors;
            }
            set
            {
                vShowVectors = value;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Determines whether if the control's background shows the coordinates grid or not.
        /// </summary>
        public Boolean ShowGrid
        {
            get
            {
                return vShowGrid;
            }
            set
            {
                vShowGrid = value;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Sets or returns whether markers' coordinates are limited to the graphic area
        /// </summary>
        public Boolean LimitCoordinates
        {
            get
            {
                return vLimitCoordinates;
            }
            set
            {
                // Affects only markers added or edited afterwards; positions already stored are
                // not clamped again.
                vLimitCoordinates = value;
                RepaintGraph();
            }
        }

        /// <summary>
        /// Returns the control's current x-coordinate
        /// </summary>
        public float CurrentX
        {
            get
            {
                // Value from the last press or release inside the control, or -1 when that point
                // mapped outside the chart range.
                return vCurrentXY.x;
            }
        }

        /// <summary>
        /// Returns the control's current y-coordinate
        /// </summary>
        public float CurrentY
        {
            get
            {
                return vCurrentXY.y;
            }
        }

        /// <summary>
        /// Returns the number of markers in the current chart
        /// </summary>
        public Int32 MarkersCount
        {
            get
            {
                return Markers_Count;
            }
        }

        /// <summary>
        /// Returns the number of vectors in the current chart
        /// </summary>
        public Int32 VectorsCount
        {
            get
            {
                return Vectors.Count();
            }
        }

        /// <summary>
        /// Sets or returns whether the reference lines are enabled or not
        /// </summary>
        public Boolean ShowReferenceLines
        {
            get
            {
                return ReferenceLines_Enabled;
            }
            set
            {
                // Acts only on a real change. It shows or hides the readout label along with the
                // setting, clears the crosshair position when turning the lines off, and repaints.
                if (value != ReferenceLines_Enabled)
                {
                    lblCoords.Visible = value;

                    if (ReferenceLines_Enabled)
                        ClearReferenceLines();

                    ReferenceLines_Enabled = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Sets or returns whether the Gamut is enabled or not
        /// </summary>
        public Boolean GamutEnabled
        {
            get
            {
                return vGamutEnabled;
            }
            set
            {
                // Enabling without calling SetGamut first draws the default triangle, whose three
                // points are all at (0,0).
                if (value != vGamutEnabled)
                {
                    vGamutEnabled = value;
                    RepaintGraph();
                }
            }
        }

        /// <summary>
        /// Sets or returns whether the control key is pressed in measuring mode
        /// </summary>
        public Boolean ControlKeyPressed
        {
            get
            {
                return fControlKey;
            }
            set
            {
                // The control does not read the keyboard itself; the host must set this value
                // before the clicks that should start a measurement.
                fControlKey = value;
            }
        }

        #endregion

        #region CIEchartCtrl_Designer code

        /// <summary>
        /// Designer-managed container and the coordinates readout label. The label is added to
        /// Controls before any marker.
        /// </summary>
        private IContainer components;
        private Label lblCoords;

        protected override void Dispose(bool disposing)
        {
            // Releases the text font and both bitmaps, then the designer container. base.Dispose
            // then disposes the child controls, including the marker labels.
            vTextFont.Dispose();

            if (bmpDiagram != null)
            {
                bmpDiagram.Dispose();
            }

            if (bmpBaseDiagram != null)
            {
                bmpBaseDiagram.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates lblCoords hidden, with a transparent background and anchored top-right. It turns
        /// on double buffering, so painting is done off screen first, sets the cross cursor, and
        /// wires the Load, Paint, mouse and Resize handlers that drive the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCoords = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCoords
            // 
            this.lblCoords.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCoords.BackColor = System.Drawing.Color.Transparent;
            this.lblCoords.Location = new System.Drawing.Point(49, 53);
            this.lblCoords.Name = "lblCoords";
            this.lblCoords.Size = new System.Drawing.Size(24, 26);
            this.lblCoords.TabIndex = 0;
            this.lblCoords.Text = "x: 0\r\ny: 0";
            this.lblCoords.Visible = false;
            // 
            // CIEchartCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblCoords);
            this.Cursor = System.Windows.Forms.Cursors.Cross;
            this.DoubleBuffered = true;
            this.Name = "CIEchartCtrl";
            this.Load += new System.EventHandler(this.CIEchartCtrl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CIEchartCtrl_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CIEchartCtrl_MouseDown);
            this.MouseLeave += new System.EventHandler(this.CIEchartCtrl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CIEchartCtrl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CIEchartCtrl_MouseUp);
            this.Resize += new System.EventHandler(this.CIEchartCtrl_Resize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
