using System.Windows.Forms;

namespace PIC4052
{
    partial class Form1
    {
        ///<summary>   Число "светодиодных" индикаторов </summary>
        const int iAmountGPI = 48;

        /// <summary>
        /// Число "настроечных" комбобоксов
        /// </summary>
        int iAmountOut = 3;

        /// <summary>
        /// Отступ между "светодиодными" индикаторами и настроечными комбоборксами 
        /// </summary>
        int Margin_Hor = 50;
        /// <summary>
        /// Расстояние по горизонтали между настроючными комбобоксами
        /// </summary>
        int Tab_Hor = 100;
    }
}
